using UnityEngine;

namespace Attribute
{
	/// <summary>
	/// Inspector hint: hides the field while the named member is true. Nothing reads it at run time.
	/// </summary>
	public class HideIfAttribute : PropertyAttribute
	{
		public readonly string member;

		public HideIfAttribute(string member) => this.member = member;
	}
}
