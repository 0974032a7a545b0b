/*
 * Abstract Splat subtype with no members; subclasses must still implement SetPosition.
 */
using UnityEngine;

namespace Indicators
{
	public abstract class ConeIndicator : Splat
	{
	}
}
