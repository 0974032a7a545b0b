/*
 * Behavior-tree task that claims a free mushroom from the detector, walks to it and then loops. It
 * plays a processing clip until GenerateTime has passed, then a generate clip. The clip's
 * "on_action" event spawns energy near the miner's feet. The clip's end picks a new 20–25 s wait
 * and restarts processing. OnEnd releases the mushroom, making it free for other miners.
 */
using System.Linq;
using Animancer;
using AI.Actions;
using BehaviorDesigner.Runtime.Tasks;
using Cysharp.Threading.Tasks;
using Entities;
using UnityEngine;

namespace EnergySystem
{
	public class EnergyMiner : CustomBehavior
	{
		private enum Phase
		{
			Seek = 1,
			Processing = 1 << 1,
			Generate = 3
		}

		public Mushroom Mushroom { get; set; }

		[SerializeField] private MushroomDetector detector;

		[SerializeField] private ClipTransition processingClip;
		[SerializeField] private ClipTransition generateClip;

		private bool IsFirst = true;
		
		private float GenerateTime;

		private float ProcessingTime;
		private bool InProcessing;
		
		private Phase phase { get; set; }
		
		
		
		
		
		/// <summary>
		/// The task is entered only when some detected mushroom has no miner yet.
		/// </summary>
		public override bool ShouldEnter()
		{
			return detector.mushrooms.Any(m => !m.Miner);
		}

		public override void OnAwake()
		{
			detector.Miner = this;
			// Clip events are wired once, at awake, so they fire on every later play of the
			// generate clip.
			generateClip.Events.AddCallback("on_action", Generate);
			generateClip.Events.OnEnd += EndGenerate;
		}

		public override void OnStart()
		{
			// First throws when nothing matches, so this relies on ShouldEnter having just found a
			// free mushroom.
			Mushroom = detector.mushrooms.First(m => !m.Miner);
			Mushroom.Miner = this;
			Self.Look(Mushroom.transform.position);
			Mushroom.StartMining();
			// Only the very first cycle of this miner waits 10–13 s; later waits are set in
			// EndGenerate.
			if (IsFirst)
			{
				GenerateTime = Random.Range(10f, 13f);
				IsFirst = false;
			}
			StartProcessing();
		}

		public override TaskStatus OnUpdate()
		{
			if (Vector2.Distance(Self.transform.position, Mushroom.transform.position) > 1f)
			{
				// Example: a miner 3 units right of the mushroom is sent to the point 0.85 units
				// right of it; the task reports Failure until it is within 1 unit.
				Vector2 direction = (Self.transform.position - Mushroom.transform.position).normalized * 0.85f;
				Vector2 point = (Vector2) Mushroom.transform.position + direction;
				Self.Request_MoveTo(point);
				return TaskStatus.Failure;
			}

			// The timer also runs during the generate clip, and that time counts toward the next
			// wait.
			ProcessingTime += Time.deltaTime;
			// InProcessing makes StartGenerate fire once per cycle until EndGenerate restarts
			// processing.
			if (InProcessing && ProcessingTime >= GenerateTime)
			{
				ProcessingTime = 0f;
				InProcessing = false;
				StartGenerate();
			}
			
			
			return TaskStatus.Running;
		}

		public override void OnEnd()
		{
			// StopMining also clears the mushroom's Miner, freeing it for other miners.
			Mushroom.StopMining();
			Mushroom = null;
		}
		
		private void StartProcessing()
		{
			InProcessing = true;
			Self.Play(processingClip);
		}
		

		private void StartGenerate()
		{
			Self.Play(generateClip);
		}

		private void Generate()
		{
			// Offsets range from -0.5 to 0.5 in x and -0.5 to 0 in y, so energy appears at or just
			// below the feet; the spawn is not awaited.
			Energy.SummonAt(Self.FootPosition+new Vector2(Random.Range(-0.5f,0.5f), Random.Range(-0.5f,0f))).Forget();
		}

		private void EndGenerate()
		{
			GenerateTime = Random.Range(20f, 25f);
			StartProcessing();
		}
	}
}
