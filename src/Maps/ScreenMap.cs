/*
 * Registers itself as static Main on Awake; MapEntry hides it.
 */
using UnityEngine;

namespace Maps
{
	public class ScreenMap : MonoBehaviour
	{
		public static ScreenMap Main;

		private void Awake()
		{
			Main = this;
		}
	}
}
