/*
 * Drives a guide dialog widget, and Begin is its entry point. Begin shows or hides the next arrow
 * and play button from the display data and moves the widget vertically by layout name. It then
 * loads the avatar texture, starts a typing animation of the resolved dialog text and starts a
 * ping-pong tween on the next arrow. Last, it installs the click handler. A click first tries to
 * stop a running text animation, and Done is called only when nothing was stopped.
 */
using UnityEngine;

/// <summary>
/// New Fte dialog NGUI.
/// </summary>
public class NewFteDialogNGUI : NewFteWidgetBase
{
	public enum Layout{
		Top = 0,
		TopCenter = 1,
		Center = 2,
		BottomCenter = 3,
		Bottom = 4,
	}
	
	public static readonly string ResPath = "Prefabs/menu/NewFteNGUI/NewFteDialogNGUI";
	
	public const int TEXT_ANI_SPEED = 20;
	public const float ARROW_MOVE_TIME = 0.5f;
	
	[SerializeField] private UILabel guideTextLab;
	[SerializeField] private UITexture avatarTexture;
	[SerializeField] private UITexture borderTexture;
	[SerializeField] private UITexture nextArrowTexture;
	[SerializeField] private TweenPosition nextArrowTween;
	[SerializeField] private UITexture preArrowTexture;
	[SerializeField] private GameObject playBtnGo;
	[SerializeField] private GameObject clickEvtGo;
	
	/// <summary>
	/// Vertical fractions of a 960-unit-high screen, indexed in Layout order (Top=0 … Bottom=4).
	/// </summary>
	private float[] layoutHeights = new float[]{0.1f, 0.2f, 0.4f, 0.5f, 0.7f};
	
	
	private void InitClickEvt(){
		
		// Assigning onClick replaces any earlier handler, so calling Begin again does not stack
		// handlers. When StopTextAnimation returns true, the first click only finishes the text,
		// and a later click calls Done.
		UIEventListener.Get(clickEvtGo).onClick = delegate(GameObject go) {
			if(!NGUILabelAnimation.StopTextAnimation(guideTextLab)){
				Done();
			}
		};
	}
	
	public override void Begin (NewFteDisplayData displayData)
	{
		base.Begin (displayData);
		ShowNextArrow = displayData.hasNextArrow;
		ShowPreArrow = false;
		ShowPlayBtn = displayData.hasPlayButton;
		
		SetLayout(displayData.dialogLayout);
		SetNpcAvatar(displayData.dialogAvatar);
		NGUILabelAnimation.PlayTextAnimation(guideTextLab, displayData.dialogContent, TEXT_ANI_SPEED);
		// NextArrowTweenPlay ignores its first argument and tweens from the arrow's current
		// position to 10 units right of it.
		NextArrowTweenPlay(nextArrowTexture.transform.localPosition - new Vector3(10,0,0), nextArrowTexture.transform.localPosition + new Vector3(10,0,0));
		InitClickEvt();
	}
	
	void OnClickDialog(){
		Done();
	}
	
	bool ShowNextArrow{
		set{ nextArrowTexture.enabled = value; }
	}
	bool ShowPreArrow{
		set{ preArrowTexture.enabled = value; }
	}
	
	bool ShowPlayBtn{
		set{ NGUITools.SetActive(playBtnGo, value); }
	}
	
	void SetLayout(string layoutString){
		Vector3 v = transform.localPosition;
		// Places the widget's centre so its top edge sits at the chosen fraction below y=480. For
		// example, "Center" with a 200-high border gives 480 - 384 - 100 = -4. Any unmatched
		// string leaves y unchanged, and the integer height/2 drops odd halves.
		switch(layoutString){
			case "Top":
				v.y = 480 - layoutHeights[0]*960 - borderTexture.height/2;
				break;
			case "TopCenter":
 				v.y = 480 - layoutHeights[1]*960 - borderTexture.height/2;
				break;
			case "Center":
 				v.y = 480 - layoutHeights[2]*960 - borderTexture.height/2;
				break;
			case "BottomCenter":
 				v.y = 480 - layoutHeights[3]*960 - borderTexture.height/2;
				break;
			case "Bottom":
 				v.y = 480 - layoutHeights[4]*960 - borderTexture.height/2;
				break;
		}
		transform.localPosition = v;
	}
	
	void SetNpcAvatar(string avatarName){
		// Only "BardAvatar" is matched; every other name, including empty, loads the race-based
		// default texture.
		switch(avatarName){
			case "BardAvatar":
				avatarTexture.mainTexture = fortress.TextureMgrCS.instance().LoadTexture("character_Bard", TextureType.FTE);
				break;
			default:
				avatarTexture.mainTexture = fortress.TextureMgrCS.instance().LoadTextureByRace("character_Morgause", TextureType.FTE);
				break;
		}
	}
	
	void SetDialogueContent(string content){
		guideTextLab.text = content;	
	}
	
	void NextArrowTweenPlay(Vector3 fromPos, Vector3 toPos) {
		// Falls back to the component on the arrow when the serialized reference is unset.
		if (nextArrowTween == null) {
			nextArrowTween = nextArrowTexture.GetComponent<TweenPosition>();
		}
		nextArrowTween.from = nextArrowTexture.transform.localPosition;
		nextArrowTween.to = toPos;
		nextArrowTween.duration = ARROW_MOVE_TIME;
		nextArrowTween.style = UITweener.Style.PingPong;
		// Rewinds first so a repeated Begin restarts the ping-pong from the start.
		nextArrowTween.ResetToBeginning();
		nextArrowTween.Play();
	}
}
