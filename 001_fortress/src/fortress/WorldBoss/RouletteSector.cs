/*
 * Shows one wheel sector: its reward as "+N%", plus a sprite and text colour chosen by reward
 * type. A light mask glows while the sector blinks. Blinking is driven through the Animator's
 * Blink flag; while it is on, Update copies the public alpha field into the mask each frame.
 * StopBlink, also run at Start, turns the mask off.
 */
using UnityEngine;
using fortress.WorldBoss.VO;
using fortress.WorldBoss.NET;

namespace fortress.WorldBoss
{
	public class RouletteSector : MonoBehaviour
	{
		public UISprite sptBonusType;
		public UILabel lbBonusValue;
		public RouletteData data;
		
		public UISprite lightMask;
		public Color color_attack;
		public Color color_life;
		public Color color_deAttack;
		public Color color_deLife;

		public Animator animSectorBlink;
		private bool isBlinking = false;

		public float alpha = 0;


		// Use this for initialization
		void Start ()
		{
			StopBlink ();
		}
	
		// Update is called once per frame
		void Update ()
		{
			if (isBlinking && lightMask != null) {
				lightMask.alpha = alpha;
			}
		}

		internal void BeginBlink ()
		{
			// Without an Animator only the flag is set, so Update still copies alpha into the
			// mask.
			if (animSectorBlink != null) {
				MonoBehaviour.print ("BeginBlink " + data.sectorIndex);
				animSectorBlink.SetBool ("Blink", true);
			}
			isBlinking = true;
		}

		internal void StopBlink ()
		{
			if (animSectorBlink != null) {
				animSectorBlink.SetBool ("Blink", false);
			}
			isBlinking = false;
			if (lightMask != null) {
				lightMask.alpha = 0;	
			}
			
		}

		internal void SetSectorTextAndColor ()
		{
			if (data != null) {
				if (lbBonusValue != null) {
					// A rewardValue of 15 shows "+15%".
					lbBonusValue.text = string.Format ("{0}{1}%", "+", data.rewardValue.ToString ());
					lbBonusValue.color = GetFontColorByType (data.rewardType);
				}
				// Unity's object-to-bool test is false for an unassigned or destroyed sprite.
				if (sptBonusType) {
					sptBonusType.spriteName = GetSpriteNameByType (data.rewardType);
				}
			}
		}

		/// <summary>
		/// Types outside the four RangeResult cases keep white text, and in GetSpriteNameByType
		/// they give an empty sprite name.
		/// </summary>
		private Color GetFontColorByType (int type)
		{
			Color color = Color.white;
			switch (type) {
			case RouletteDataProxy.RangeResult.Attack:
				color = color_attack;
				break;
			case RouletteDataProxy.RangeResult.Life:
				color = color_life;
				break;
			case RouletteDataProxy.RangeResult.DeAttack:
				color = color_deAttack;
				break;
			case RouletteDataProxy.RangeResult.DeLife:
				color = color_deLife;
				break;
			default:
				break;
			}
			return color;
		}

		private string GetSpriteNameByType (int type)
		{
			string name = string.Empty;
			switch (type) {
			case RouletteDataProxy.RangeResult.Attack:
				name = "skill_attack_bright_no";
				break;
			case RouletteDataProxy.RangeResult.Life:
				name = "skill_blood_bright_no";
				break;
			case RouletteDataProxy.RangeResult.DeAttack:
				name = "skill_de_attack_bright_no";
				break;
			case RouletteDataProxy.RangeResult.DeLife:
				name = "skill_de_blood_bright_no";
				break;
			default:
				break;
			}

			return name;
		}
	}
}
