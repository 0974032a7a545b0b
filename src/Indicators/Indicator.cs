/*
 * Skill targeting overlay. It is set up through chained calls: SetCaster, optionally UseRange,
 * then one of UsePoint, UseLine or UseCone. Then Show displays it. Each SetPosition moves it to
 * the caster and passes the mouse to the current splat, storing the returned point in Result. Hide
 * clears the radii so the next setup starts fresh. Splats read the manager's position and radii
 * through the reference given in Awake.
 */
using UnityEngine;

namespace Indicators
{
	public class Indicator : MonoBehaviour
	{
		private Camera MainCamera;

		public float pointRadius { get; private set; }
		
		public float rangeRadius { get; private set; }

		/// <summary>
		/// A range radius of 0 means no range circle and no clamping of the point.
		/// </summary>
		public bool UseRangedRadius => rangeRadius > 0f;

		[SerializeField] private Transform caster;
		[SerializeField] private RangeIndicator rangeIndicator;
		[SerializeField] private PointIndicator pointIndicator;
		[SerializeField] private LineIndicator lineIndicator;
		[SerializeField] private LineIndicator coneIndicator;

		private Splat CurrentSplat;
		
		public IndicatorResult Result;

		

		private void Awake()
		{
			MainCamera = Camera.main;
			rangeIndicator.SetManager(this);
			pointIndicator.SetManager(this);
			lineIndicator.SetManager(this);
			// Each splat keeps this manager to read its position and radii.
			coneIndicator.SetManager(this);
		}

		public void Show()
		{
			gameObject.SetActive(true);
			if (UseRangedRadius)
			{
				rangeIndicator.gameObject.SetActive(true);
			}
		}

		public void Hide()
		{
			gameObject.SetActive(false);
			pointRadius = 0f;

			// When no range was set, rangeRadius is already 0, so there is nothing to reset.
			if (UseRangedRadius)
			{
				rangeIndicator.gameObject.SetActive(false);
				rangeRadius = 0f;
			}
		}

		
		
		public void SetPosition(Vector2 mousePosition)
		{
			if (caster)
			{
				transform.position = caster.position;
			}
			// CurrentSplat is set only by UsePoint, UseLine or UseCone, so one of them must run
			// before this.
			Result.point = CurrentSplat.SetPosition(mousePosition);
		}

		public Indicator SetCaster(Transform caster)
		{
			this.caster = caster;
			return this;
		}

		public Indicator UseRange(float radius)
		{
			rangeRadius = radius;
			// Scale is the diameter: radius 3 gives a local scale of 6.
			rangeIndicator.transform.localScale = rangeRadius * 2f * Vector3.one;
			return this;
		}

		public Indicator UsePoint(float radius)
		{
			pointRadius = radius;
			CurrentSplat = pointIndicator;
			pointIndicator.transform.localScale = pointRadius * 2f * Vector3.one;
			return this;
		}

		public Indicator UseLine()
		{
			CurrentSplat = lineIndicator;
			return this;
		}
		
		public Indicator UseCone()
		{
			CurrentSplat = coneIndicator;
			return this;
		}
	}

	/// <summary>
	/// Base for indicator shapes: SetPosition takes the mouse position and returns the world point
	/// to report as the target.
	/// </summary>
	public abstract class Splat : MonoBehaviour
	{
		protected Indicator Manager;
		public abstract Vector2 SetPosition(Vector2 mousePosition);

		public void SetManager(Indicator manager)
		{
			Manager = manager;
		}
	}
}
