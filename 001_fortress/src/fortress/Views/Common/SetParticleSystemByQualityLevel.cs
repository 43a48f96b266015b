/*
 * Applies particle settings per render quality level. ApplyRules reads the current level from
 * NGUIMediator and runs ApplyRule for every entry of every group whose level matches. Nothing here
 * runs automatically, so a caller must invoke ApplyRules.
 */
using UnityEngine;
using fortress;

namespace fortress.Views.Common
{
	public class SetParticleSystemByQualityLevel : MonoBehaviour
	{
		[System.Serializable]
		public class ParticleConfig {
			public ParticleSystem particle;
			public bool limitMaxParticles = false;
			public bool activeGameObject = true;
			public bool enableEmission = true;
			/// <summary>
			/// With the default -1, or any value of 0 or less, maxParticles is left untouched.
			/// </summary>
			public int maxParticles = -1;

			public void ApplyRule ()
			{
				if (particle != null) {
					particle.gameObject.SetActive (activeGameObject);
					particle.enableEmission = enableEmission;
					// The cap is applied only when the object stays active, emission is on and
					// limitMaxParticles is set.
					if (activeGameObject && enableEmission && limitMaxParticles && maxParticles > 0) {
						particle.maxParticles = maxParticles;
					}
				}
			}
		}

		[System.Serializable]
		public class ParticleConfigByQualityLevel
		{
			public RenderQualityLevel qualityLevel;
			public ParticleConfig[] settings;
		}

		public ParticleConfigByQualityLevel[] qualitySettings;

		public void ApplyRules ()
		{
			RenderQualityLevel level = NGUIMediator.GetRenderQualityLevel ();
			// Several groups may share a level; all of them are applied, in array order.
			foreach (var setting in qualitySettings) {
				if (setting.qualityLevel == level) {
					foreach (var eachParticleSetting in setting.settings) {
						eachParticleSetting.ApplyRule ();
					}
				}
			}
		}
	}
}
