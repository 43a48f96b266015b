/*
 * Full-screen overlay with a spinning loading animation and, after SetLoadingDisplay, a splash
 * screen with a timed progress bar. Init loads aniFramCnt animation frames and centres the spinner
 * in a 640x960 layout. Update advances the spinner every 0.1 seconds and, while loading is
 * displayed, counts LoadingSecond down, growing the bar until it reaches zero and calling
 * MenuMgr.DisplayStartGame. Reset unloads the splash and language textures and turns the display
 * off, and OnPopOver clears the frames.
 */
using UnityEngine;
using fortress;

[System.Serializable]
public class NetConnectMenu : Menu
{
	public SimpleLabel bgLabel;
	public SimpleLabel aniLabel;
	public SimpleLabel loadTextLabel;

	public Texture2D splash;
	public float LoadingSecond = 3.0f;
	private float loadingTimer = 3.0f;

	public Texture2D languageIcon;
	public Label leftBorder;
	public Label rightBorder;
	public Label barBorder;
	public Label barFg;
	private int loadingBarLength = 30;
	private int loadingBarMaxLength = 360;

	private bool displayLoading = false;

	public int aniFramCnt = 8;
	private int aniIdx = 0;
	private UnityScript.Lang.Array imgs;
	private float frameTimeCtrl;

	public override void Init()
	{
		// Frames load from load_1 to load_N, where N is aniFramCnt.
		imgs = new UnityScript.Lang.Array(aniFramCnt);
		for (int i = 0; i < aniFramCnt; ++i)
			imgs[i] = TextureMgr.instance().LoadTexture("Textures/UI/animation/loading/load_" + (i + 1));
		bgLabel.alpha = 0.5f;
		aniLabel.image = imgs[0] as Texture;
		// Centres the first frame horizontally and vertically in 640x960. The text label sits
		// directly below it.
		aniLabel.rect = new Rect((640 - aniLabel.image.width) / 2, (960 - aniLabel.image.height) / 2, aniLabel.image.width, aniLabel.image.height);

		loadTextLabel.txt = Data.getArString("MainChrome.Loadingddd");
		loadTextLabel.rect = new Rect(0, aniLabel.rect.y + aniLabel.rect.height, 640, 30);

		displayLoading = false;
	}

	public void SetLoadingDisplay()
	{
		displayLoading = true;
		loadingTimer = LoadingSecond;
		splash = TextureMgr.instance().LoadTexture("Textures/UI/LOAD/loading_bg") as Texture2D;
		string lang = ((Data)Datas.instance()).getGameLanguageAb();
		// Only the five listed language codes have their own artwork. Every other language uses
		// the English background.
		switch (lang)
		{
		case "ko":
		case "zt":
		case "zs":
		case "pt":
		case "ru":
			languageIcon = TextureMgr.instance().LoadTexture("Textures/UI/LOAD/loading_background_" + lang) as Texture2D;
			break;
		default:
			languageIcon = TextureMgr.instance().LoadTexture("Textures/UI/LOAD/loading_background_en") as Texture2D;
			break;
		}
	}

	public void Reset()
	{
		loadingTimer = LoadingSecond;
		displayLoading = false;

		// Both textures must have been loaded by SetLoadingDisplay before they are unloaded here.
		Resources.UnloadAsset(splash);
		Resources.UnloadAsset(languageIcon);

		languageIcon = null;
		splash = null;
	}

	public override void OnPush(object param)
	{
	}

	public override void Update()
	{
		frameTimeCtrl -= Time.deltaTime;
		if (frameTimeCtrl < 0)
		{
			aniIdx++;
			if (aniIdx >= aniFramCnt)
				aniIdx = 0;
			aniLabel.image = imgs[aniIdx] as Texture;
			// Adding 0.1 instead of resetting keeps any overshoot, so the frame rate stays steady
			// when deltaTime varies.
			frameTimeCtrl += 0.1f;
		}

		if (displayLoading == true)
		{
			loadingTimer -= Time.deltaTime;
			// displayLoading is not cleared here, so this call repeats on every later Update until
			// Reset or OnPopOver clears it.
			if (loadingTimer <= 0)
				MenuMgr.instance.DisplayStartGame();
			else
			{
				// The bar starts at 30 pixels and grows by up to loadingBarMaxLength. With
				// LoadingSecond 3 and 1.5 seconds left, it is 30 + 0.5 × 360 = 210.
				loadingBarLength = (int)(30 + (LoadingSecond - loadingTimer) / LoadingSecond * loadingBarMaxLength);
			}
		}
	}

	public override void DrawItem()
	{
		aniLabel.Draw();
		loadTextLabel.Draw();
	}

	public override void DrawBackground()
	{
		Color color = GUI.color;
		// Tints the background black at bgLabel's alpha, then restores the previous GUI colour for
		// the elements that follow.
		GUI.color = new Color(0, 0, 0, bgLabel.alpha);
		bgLabel.Draw();
		GUI.color = color;

		if (displayLoading)
		{
			GUI.DrawTexture(new Rect(0, -83, 640, 1136), splash);
			GUI.DrawTexture(new Rect(0, -83, 640, 392), languageIcon);
			leftBorder.Draw();
			rightBorder.Draw();
			barFg.Draw();
			// The width is set after drawing, so each new length shows on the next frame.
			barFg.rect.width = loadingBarLength;
			barBorder.Draw();
		}
	}

	public override void OnPopOver()
	{
		displayLoading = false;
		imgs.Clear();
	}
}
