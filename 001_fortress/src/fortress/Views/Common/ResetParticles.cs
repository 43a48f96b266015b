/*
 * Stops, clears and rewinds to time 0 every active ParticleSystem in this object's hierarchy;
 * PlayAfterReset also restarts each one.
 */
using UnityEngine;
using fortress;

namespace fortress.Views.Common
{
	public class ResetParticles: MonoBehaviour
	{
		public void DoReset() {
			ParticleSystem[] particles = this.gameObject.GetComponentsInChildren<ParticleSystem>();
			foreach (var particle in particles) {
				particle.Stop();
				particle.Clear();
				particle.time = 0;
			}
		}

		public void PlayAfterReset() {
			// The systems are looked up again on each call, so children added since the last call
			// are included.
			ParticleSystem[] particles = this.gameObject.GetComponentsInChildren<ParticleSystem>();
			foreach (var particle in particles) {
				particle.Stop();
				particle.Clear();
				particle.time = 0;
				particle.Play();
			}
		}
	}
}
