/*
 * Aims the line from the manager's position toward the mouse. It returns the mouse position
 * unchanged as the target point.
 */
using EnergySystem;
using UnityEngine;

namespace Indicators
{
	public class LineIndicator : Splat
	{
		public override Vector2 SetPosition(Vector2 mousePosition)
		{
			// 计算从原点指向目标点的方向向量
			Vector2 direction = mousePosition - (Vector2)Manager.transform.position;

			// 计算方向对应的角度
			float angleRadians = Mathf.Atan2(direction.y, direction.x);
			// Example: mouse straight to the right gives 0°, so the rotation is -90°, which turns
			// the local up axis to point right, toward the mouse.
			float angleDegrees = angleRadians * Mathf.Rad2Deg;

			// 设置绕z轴的旋转（即朝向该方向）
			transform.rotation = Quaternion.Euler(new Vector3(0, 0, angleDegrees - 90));
			
			return mousePosition;
		}
	}
}
