/*
 * Shows the time left until an end time as formatted text and hides its own GameObject once game
 * time passes that end. While enabled, it registers with the GameTimeUpdateController singleton,
 * which drives OnUpdateGameTime. Disabling unregisters it. SetEndTime fills the text from the
 * current unixtime before activating the object.
 */
using fortress;
using fortress.Map;
using UnityEngine;

namespace fortress.Map
{
	public class TimeCounter : MonoBehaviour, IGameTimeUpdate
	{
		[SerializeField]
		private tk2dTextMesh textMesh;

		[SerializeField]
		private MeshRenderer bgRender;
		
		private long mEndTime;

		public void SetEndTime(long endTime)
		{
			mEndTime = endTime;
			OnUpdateGameTime(GameMainCS.unixtime());
			EnableSelf(true);
		}

		private void EnableSelf(bool isEnable)
		{
			NGUITools.SetActive(gameObject, isEnable);
		}

		void OnEnable()
		{
			if(SingletonMonoBehaviour<GameTimeUpdateController>.Instance != null)
			{
				SingletonMonoBehaviour<GameTimeUpdateController>.Instance.RegistUpdate(this);
			}
			if(bgRender != null)
			{
				// In Unity, materials returns instanced copies, so the tint of 0.9 alpha affects
				// only this renderer, and only when its shader has _TintColor.
				Material mat = bgRender.materials[0];
				if(mat.HasProperty("_TintColor"))
					mat.SetColor("_TintColor",new Color(1.0f,1.0f,1.0f,0.9f));
			}
		}

		void OnDisable()
		{
			if( SingletonMonoBehaviour<GameTimeUpdateController>.Instance != null)
			{
				SingletonMonoBehaviour<GameTimeUpdateController>.Instance.UnRegistUpdate(this);
			}
		}
		
		public void OnUpdateGameTime(long gameTime)
		{
			// Equal times still show the text, with zero remaining. Only a time strictly past the
			// end hides the object.
			if(gameTime <= mEndTime)
			{
				textMesh.text = Global.timeFormatStr(mEndTime-gameTime);
			}
			else
			{
				EnableSelf(false);
			}

		}
	}
}
