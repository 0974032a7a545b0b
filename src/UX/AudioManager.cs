/*
 * Plays tap, place and energy-pickup clips as one-shots on one source, reached through the static
 * Main that Awake sets.
 */
using UnityEngine;

namespace UX
{
	public class AudioManager : MonoBehaviour
	{
		public static AudioManager Main;

		[SerializeField] AudioSource source;
		[SerializeField] AudioClip tap, place, pickupEnergy;

		void Awake() => Main = this;

		public void PlayTap() => source.PlayOneShot(tap);
		public void PlayPlace() => source.PlayOneShot(place);
		public void PlayPickupEnergy() => source.PlayOneShot(pickupEnergy);
	}
}
