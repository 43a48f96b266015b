/*
 * Plays a one-shot map-unlock animation as an immediate-mode GUI overlay, with a dimming mask,
 * drifting clouds, flying key icons, expanding circles, a shaking lock and a flash, driven by the
 * ShowState machine. Init resets every counter, alpha and position and builds the cloud labels, so
 * it must run before each playback. Setting CurState to unlock starts the sequence, and Update
 * advances it every frame on the animDura countdown timer. Draw layers each element at its own
 * alpha. When the sequence ends, parentMap.UnlockData runs once and the state rests at idle.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class PVEUnlock : UIObject
{
	[Serializable]
	public enum ShowState
	{
		invisible,
		underShow,
		unlock,
		disapear,
		done,
		idle
	}

	public Label lockUp;

	public Label lockDown;

	public Button btnUnlock;

	public Label lockDesc;

	public Label LockkeyIcon;

	public Label LockkeyDesc;

	public SimpleLabel mask;

	public ComposedUIObj Con_Txt;

	public ComposedUIObj Con_LockIcons;

	private float txtAlpha;

	private float maskAlpha;

	private float lockAlpha;

	private UnityScript.Lang.Array keyArray;

	private UnityScript.Lang.Array circleArray;

	public Label circlePrefab;

	private float animDura;

	/// <summary>
	/// Interval in seconds between spawning key copies. curShotTime accumulates time toward it.
	/// </summary>
	private float oneShotTime;

	private float curShotTime;

	private float verX;

	private float verY;

	private float finalverX;

	private float finalverY;

	public Label cloudPrefab;

	private UnityScript.Lang.Array clouds;

	private UnityScript.Lang.Array cTexs;

	private UnityScript.Lang.Array cRects;

	private float cAlpha;

	private int[] cPosOrder;

	private int[] cPosX;

	private int[] cPosY;

	private int[] cDisX;

	private int[] cDisY;

	/// <summary>
	/// Largest offset from OriginalPos that the rumble allows before it reverses direction.
	/// </summary>
	public float MaxOS;

	private float topLockPos;

	private Vector2 OriginalPos;

	private int dirX;

	private int dirY;

	private bool flashShow;

	public Texture lockFlashUp;

	public Texture lockFlashDown;

	public Material mat;

	private float emissionRate;

	private float posLockUpY;

	private float posKeyX;

	private float posKeyY;

	private int maxKey;

	private int curKey;

	public PVEMapItem parentMap;

	private ShowState curState;

	public PVEUnlock()
	{
		animDura = 0.5f;
		oneShotTime = 0.08f;
		cPosOrder = new int[6]
		{
			3,
			2,
			2,
			1,
			3,
			1
		};
		cPosX = new int[6]
		{
			-20,
			285,
			30,
			240,
			-50,
			260
		};
		cPosY = new int[6]
		{
			150,
			275,
			360,
			380,
			450,
			570
		};
		cDisX = new int[6]
		{
			-330,
			60,
			-400,
			60,
			-340,
			60
		};
		cDisY = new int[6]
		{
			-240,
			-130,
			-10,
			10,
			60,
			60
		};
		MaxOS = 0.6f;
		topLockPos = 209.2f;
		emissionRate = 0.5f;
		posLockUpY = 216f;
		posKeyX = 367f;
		posKeyY = 417.3f;
	}

	public virtual ShowState CurState
	{
		get
		{
			return curState;
		}
		set
		{
			curState = value;
		}
	}

	public virtual void ShowKeyRelatedComponents(bool show)
	{
		LockkeyIcon.SetVisible(show);
		LockkeyDesc.SetVisible(show);
	}

	/// <summary>
	/// The unlock branch is a timeline on animDura, which starts at 0.5 and only falls. Above 0.08
	/// it spawns key copies. Down to -0.8 the real key glides in. Down to -2.7 the lock shakes and
	/// opens. Down to -2.82 the lock flashes. Below -2.92 the lock fades. Between -2.82 and -2.92
	/// no branch acts, so the flash holds.
	/// </summary>
	public override void Update()
	{
		PVEUnlock pVEUnlock = this;
		ShowState showState = curState;
		if (showState == ShowState.invisible)
		{
			if (visible)
			{
				visible = false;
			}
			return;
		}
		if (showState == ShowState.underShow)
		{
			if (!visible)
			{
				visible = true;
			}
			return;
		}
		if (showState == ShowState.unlock)
		{
			animDura -= Time.deltaTime;
			if (!(animDura <= oneShotTime))
			{
				if (keyArray.length == 0)
				{
					// Seeds the first copy so the spawn stream starts on the first frame rather
					// than after one interval.
					keyArray.Add(UnityEngine.Object.Instantiate(LockkeyIcon) as Label);
				}
				pVEUnlock.UpdateKeyAnims();
				pVEUnlock.UpdateCircles();
				curShotTime += Time.deltaTime;
				if (!(curShotTime <= oneShotTime))
				{
					keyArray.Add(UnityEngine.Object.Instantiate(LockkeyIcon) as Label);
					curShotTime = 0f;
				}
			}
			else if (!(animDura <= -0.8f))
			{
				// The key has arrived at the lock. Jumping animDura to -0.8 skips the rest of this
				// window and starts the shake phase on the next frame.
				if (!(LockkeyIcon.rect.x > 303f))
				{
					LockkeyIcon.SetVisible(false);
					pVEUnlock.ClearAnimInst();
					animDura = -0.8f;
					return;
				}
				LockkeyIcon.rect.x = Mathf.SmoothDamp(LockkeyIcon.rect.x, 300f, ref finalverX, 0.1f);
				LockkeyIcon.rect.y = Mathf.SmoothDamp(LockkeyIcon.rect.y, 350f, ref finalverY, 0.1f);
				pVEUnlock.UpdateKeyAnims();
				pVEUnlock.UpdateCircles();
			}
			else if (!(animDura <= -2.7f))
			{
				if (!(animDura > -1.4f))
				{
					pVEUnlock.UpdateRumbel();
				}
				if (!(animDura > -2f))
				{
					// Moves the upper lock piece up 60 units per second until it passes
					// topLockPos, for example from 216 to below 209.2 in about 0.11 seconds.
					if (!(lockUp.rect.y < topLockPos))
					{
						lockUp.rect.y -= 60 * Time.deltaTime;
					}
				}
				if (!(animDura > -2f))
				{
					if (!(txtAlpha < 0f))
					{
						Con_Txt.rect.y += 50 * Time.deltaTime;
						txtAlpha -= 2f * Time.deltaTime;
					}
					else
					{
						Con_Txt.SetVisible(false);
					}
				}
				emissionRate = 0.5f;
			}
			else if (!(animDura <= -2.82f))
			{
				// Ramps the "_MyFloat" value on mat by 12 per second for this 0.12 second window,
				// so it goes from 0.5 to about 1.94.
				emissionRate += 12f * Time.deltaTime;
				Con_Txt.SetVisible(false);
				flashShow = true;
				mat.SetFloat("_MyFloat", emissionRate);
			}
			else if (!(animDura >= -2.92f) && !(lockAlpha <= 0f))
			{
				emissionRate = 0.5f;
				flashShow = false;
				lockAlpha -= 2f * Time.deltaTime;
			}
			else if (!(lockAlpha > 0f))
			{
				curState = ShowState.disapear;
			}
			return;
		}
		if (showState == ShowState.disapear)
		{
			// The mask fades first. Starting at 0.7, it needs 0.3 seconds to reach 0.4, and only
			// then do the clouds start to fade, drift and grow.
			maskAlpha -= 1f * Time.deltaTime;
			if (!(maskAlpha > 0.4f))
			{
				cAlpha -= 0.6f * Time.deltaTime;
				for (int i = 0; i < 6; i++)
				{
					// Rect is a struct, so the modified copy must be written back into cRects,
					// where DrawClouds reads it.
					Rect rect = (Rect)cRects[i];
					rect.x += cDisX[i] * Time.deltaTime;
					rect.y += cDisY[i] * Time.deltaTime;
					rect.width += 500f * Time.deltaTime;
					rect.height += 130f * Time.deltaTime;
					cRects[i] = rect;
				}
			}
			// cAlpha starts at 0.7 and falls 0.6 per second, so the clouds are gone about 1.17
			// seconds after they begin fading.
			if (!(cAlpha > 0f))
			{
				curState = ShowState.done;
			}
			return;
		}
		if (showState == ShowState.done)
		{
			// The done state lasts a single frame, so UnlockData fires once per playback before
			// the state parks at idle.
			if (parentMap != null)
			{
				parentMap.UnlockData();
			}
			curState = ShowState.idle;
		}
	}

	/// <summary>
	/// Grows each visible circle by 160 per second in width and height, and shifts it by 80 per
	/// second so it stays centred. It hides the circle once its width exceeds 100. Hidden circles
	/// stay in circleArray until ClearAnimInst runs.
	/// </summary>
	private void UpdateCircles()
	{
		for (int i = 0; i < circleArray.length; i++)
		{
			Label label = circleArray[i] as Label;
			if (label.visible)
			{
				label.rect.x -= 80 * Time.deltaTime;
				label.rect.y -= 80 * Time.deltaTime;
				label.rect.width += 160f * Time.deltaTime;
				label.rect.height += 160f * Time.deltaTime;
				if (!(label.rect.width <= 100f))
				{
					label.SetVisible(false);
				}
			}
		}
	}

	/// <summary>
	/// Eases each visible key copy toward (300, 330). All copies share the verX and verY velocity
	/// refs. When a copy reaches x 305 or less, it is hidden and a circle is spawned where it
	/// landed.
	/// </summary>
	private void UpdateKeyAnims()
	{
		for (int i = 0; i < keyArray.length; i++)
		{
			Label label = keyArray[i] as Label;
			if (label.visible)
			{
				label.rect.x = Mathf.SmoothDamp(label.rect.x, 300f, ref verX, 0.1f);
				label.rect.y = Mathf.SmoothDamp(label.rect.y, 330f, ref verY, 0.1f);
				if (!(label.rect.x > 305f))
				{
					label.SetVisible(false);
					circleArray.Add(UnityEngine.Object.Instantiate(circlePrefab) as Label);
				}
			}
		}
	}

	/// <summary>
	/// Destroys the GameObjects of all spawned key and circle copies and empties both lists. It
	/// does nothing unless both lists exist, which Init guarantees.
	/// </summary>
	private void ClearAnimInst()
	{
		if (!RuntimeServices.EqualityOperator(keyArray, null) && !RuntimeServices.EqualityOperator(circleArray, null))
		{
			for (int i = 0; i < keyArray.length; i++)
			{
				UnityEngine.Object.Destroy((keyArray[i] as Label).gameObject);
			}
			for (int j = 0; j < circleArray.length; j++)
			{
				UnityEngine.Object.Destroy((circleArray[j] as Label).gameObject);
			}
			circleArray.Clear();
			keyArray.Clear();
		}
	}

	/// <summary>
	/// Moves the lock group by a fixed step each frame, not scaled by deltaTime. The 1.8 step
	/// exceeds MaxOS 0.6, so the direction flips on every step away from the origin. Starting at x
	/// 0 with dirX 1, x cycles through 1.8, 0, -1.8, 0.
	/// </summary>
	private void UpdateRumbel()
	{
		Con_LockIcons.rect.x += (float)dirX * 1.8f;
		Con_LockIcons.rect.y += (float)dirY * 1.5f;
		if (!(Mathf.Abs(OriginalPos.x - Con_LockIcons.rect.x) < MaxOS))
		{
			dirX *= -1;
		}
		if (!(Mathf.Abs(OriginalPos.y - Con_LockIcons.rect.y) < MaxOS))
		{
			dirY *= -1;
		}
	}

	/// <summary>
	/// Stores the counts and rebuilds the key text. For example, cur 2 and max 5 append "(2/5)"
	/// after the padding spaces.
	/// </summary>
	public virtual void UpdateKeyCount(int cur, int max)
	{
		maxKey = max;
		curKey = cur;
		LockkeyDesc.txt = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(fortress.Data.getArString("Pve.MapCollectKeys"), "        ("), curKey), "/"), maxKey), ")");
	}

	public override void Init()
	{
		curState = ShowState.invisible;
		btnUnlock.changeToBlue();
		btnUnlock.txt = fortress.Data.getArString("Pve.MapUnlockBtn");
		if (parentMap != null)
		{
			// The unlock button's click is handed to parentMap. Without a parentMap, OnClick is
			// left as it was.
			btnUnlock.OnClick = new Action<object>(parentMap.UnlockMap);
		}
		Con_LockIcons.rect.x = 0f;
		Con_LockIcons.rect.y = 0f;
		Con_Txt.rect.x = 0f;
		Con_Txt.rect.y = 0f;
		flashShow = false;
		keyArray = new UnityScript.Lang.Array();
		circleArray = new UnityScript.Lang.Array();
		txtAlpha = 1f;
		lockAlpha = 1f;
		lockUp.rect.y = posLockUpY;
		((Label)cloudPrefab.GetComponent(typeof(Label))).enabled = true;
		cAlpha = 0.7f;
		maskAlpha = 0.7f;
		// The three cloud textures are loaded once and kept across Init calls until Clear empties
		// cTexs.
		if (RuntimeServices.EqualityOperator(cTexs, null) || cTexs.length == 0)
		{
			cTexs = new UnityScript.Lang.Array();
			for (int i = 1; i <= 3; i++)
			{
				Texture value = (Texture)Resources.Load(RuntimeServices.op_Addition("Textures/UI/decoration/Cloud", i));
				cTexs.Add(value);
			}
		}
		if (RuntimeServices.EqualityOperator(clouds, null) || clouds.length == 0)
		{
			clouds = new UnityScript.Lang.Array();
			if (!RuntimeServices.EqualityOperator(cRects, null))
			{
				cRects.Clear();
			}
			else
			{
				cRects = new UnityScript.Lang.Array();
			}
			for (int j = 0; j < 6; j++)
			{
				Label label = UnityEngine.Object.Instantiate(cloudPrefab) as Label;
				// cPosOrder holds 1-based texture numbers, so 3 picks cTexs[2].
				Texture cTex = cTexs[cPosOrder[j] - 1] as Texture;
				label.mystyle.normal.background = (cTex as Texture2D);
				Rect rect = new Rect(cPosX[j], cPosY[j], cTex.width, cTex.height);
				cRects.Add(rect);
				clouds.Add(label);
			}
		}
		else
		{
			// Reuses the existing cloud labels and rebuilds only their rectangles from the start
			// positions and each label's current texture size. This undoes the drift left by a
			// previous disapear phase.
			if (!RuntimeServices.EqualityOperator(cRects, null))
			{
				cRects.Clear();
			}
			else
			{
				cRects = new UnityScript.Lang.Array();
			}
			for (int k = 0; k < clouds.length; k++)
			{
				Texture background = (clouds[k] as Label).mystyle.normal.background;
				Rect cloudRect = new Rect(cPosX[k], cPosY[k], background.width, background.height);
				cRects.Add(cloudRect);
			}
		}
		Con_Txt.SetVisible(true);
		LockkeyIcon.SetVisible(true);
		LockkeyIcon.rect.x = posKeyX;
		LockkeyIcon.rect.y = posKeyY;
		// Random.Range on ints excludes the upper bound, so this draws 1 to 99 and picks +1 for
		// even values and -1 for odd ones.
		dirX = ((UnityEngine.Random.Range(1, 100) % 2 == 0) ? 1 : (-1));
		dirY = ((UnityEngine.Random.Range(1, 100) % 2 == 0) ? 1 : (-1));
		// Captured after the lock group is zeroed, so the rumble is centred on (0, 0).
		OriginalPos = new Vector2(Con_LockIcons.rect.x, Con_LockIcons.rect.y);
		if (mask.mystyle.normal.background == null)
		{
			mask.mystyle.normal.background = (TextureMgr.instance().LoadTexture("Textures/UI/background/square_black") as Texture2D);
		}
		lockDesc.txt = fortress.Data.getArString("Pve.MapHint");
		LockkeyDesc.txt = RuntimeServices.op_Addition(fortress.Data.getArString("Pve.MapCollectKeys"), "        (0/0)");
	}

	public override int Draw()
	{
		PVEUnlock pVEUnlock = this;
		if (!visible)
		{
			return 0;
		}
		// While disabled, the overlay is still painted on Repaint events but skips the other event
		// types.
		if (!disabled || Event.current.type == EventType.Repaint)
		{
			float a = GUI.color.a;
			Color color = GUI.color;
			color.a = cAlpha;
			GUI.color = color;
			// The clouds and mask are drawn before BeginGroup, so they use the outer coordinates
			// rather than this object's rect.
			pVEUnlock.DrawClouds();
			DrawMask();
			GUI.BeginGroup(rect);
			color = GUI.color;
			color.a = lockAlpha;
			GUI.color = color;
			// During the flash, the lock icons are not drawn and the saved alpha is restored in
			// their place.
			if (flashShow)
			{
				color = GUI.color;
				color.a = a;
				GUI.color = color;
			}
			else
			{
				Con_LockIcons.Draw();
			}
			color = GUI.color;
			color.a = maskAlpha;
			GUI.color = color;
			for (int i = 0; i < circleArray.length; i++)
			{
				(circleArray[i] as Label).Draw();
			}
			color = GUI.color;
			color.a = a;
			GUI.color = color;
			for (int j = 0; j < keyArray.length; j++)
			{
				(keyArray[j] as Label).Draw();
			}
			color = GUI.color;
			color.a = txtAlpha;
			GUI.color = color;
			Con_Txt.Draw();
			color = GUI.color;
			color.a = a;
			GUI.color = color;
			GUI.EndGroup();
		}
		return 0;
	}

	/// <summary>
	/// Assumes exactly six clouds and copies each animated rect from cRects onto its label before
	/// drawing.
	/// </summary>
	private void DrawClouds()
	{
		for (int i = 0; i < 6; i++)
		{
			Label label = clouds[i] as Label;
			label.rect = (Rect)cRects[i];
			label.Draw();
		}
	}

	public virtual void DrawMask()
	{
		Color color = GUI.color;
		// Overrides the whole colour with black at maskAlpha, then restores the previous colour,
		// so the mask's own alpha does not leak into later draws.
		GUI.color = new Color(0f, 0f, 0f, maskAlpha);
		mask.Draw();
		GUI.color = color;
	}

	/// <summary>
	/// Destroys the clouds and any key and circle copies, and empties the texture and rect lists,
	/// so the next Init reloads the textures and rebuilds the clouds.
	/// </summary>
	public override void Clear()
	{
		PVEUnlock pVEUnlock = this;
		Con_LockIcons.rect.x = 0f;
		Con_LockIcons.rect.y = 0f;
		if (!RuntimeServices.EqualityOperator(clouds, null))
		{
			for (int i = 0; i < clouds.length; i++)
			{
				UIObject.TryDestroy(clouds[i] as Label);
			}
			pVEUnlock.ClearAnimInst();
			clouds.Clear();
		}
		if (!RuntimeServices.EqualityOperator(cTexs, null))
		{
			cTexs.Clear();
		}
		if (!RuntimeServices.EqualityOperator(cRects, null))
		{
			cRects.Clear();
		}
	}
}
