/*
 * Empty component class with no fields or methods of its own.
 */
using UnityEngine;

namespace Maps
{
	public class Map : MonoBehaviour
	{
		
	}
}
