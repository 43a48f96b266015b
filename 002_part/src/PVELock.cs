/*
 * Animates a lock icon through a timed sequence, driven by a State value that Update advances once
 * per frame and that Draw renders from. BeginShow starts a delayed fade-in of the icon that
 * settles in the normal state. The addKey state plays a multi-phase sequence timed by curTime. A
 * shader glow flashes, then the icon grows and glides while two bars open and a text slides in.
 * Everything then collapses as the icon shrinks and glides elsewhere. A second glow follows, touch
 * is re-enabled on the map menu, and the lock goes invisible.
 */
using System;
using UnityEngine;

[Serializable]
public class PVELock : UIObject
{
    [Serializable]
    public enum State
    {
    	invisible,
    	showKey,
    	normal,
    	addKey,
    	addDone,
    }

    //Main
    public Label			lockIcon;
    public ComposedUIObj	Anim_Con;
    public Label			blackBG;
    public Label			yeLineBg;
    public Label			desc;
    public Label			flashBg;
    public Label			flashPoint;
    //shader
    public Material			mat;
    public Texture	emissionLock;
    /// <summary>
    /// Value passed to the material as _MyFloat. 0.5 is the resting value each glow phase starts
    /// from, and the overlay is drawn only while it is below 1.5.
    /// </summary>
    float	emissionRate;
    int		emissionDir;
    bool	showEmission;
    //Add
    public float		keyFlashTime1;
    public float		keyAnimTime1;
    public float		keyStayTime;
    public float		keyAnimTime2;
    //Local
    float				showDelay;
    float				keyAlpha;
    float				flashRate;
    float				curTime;
    
    /// <summary>
    /// SmoothDamp velocity state for the icon's x and y. It is reset to zero during the hold so the
    /// collapse glide starts from rest.
    /// </summary>
    float refVerX;
    float refVerY;
    
    /// <summary>
    /// SmoothDamp velocities for the two bar heights, kept across frames so the easing stays
    /// continuous.
    /// </summary>
    public float scaleBGVer;
    public float scaleYEVer;
    float BGMaxH;
    float YellowMaxH;
    
    float flashMaxH;
    
    public float descVer;
    public float descAlpha;
    /// <summary>
    /// Leftmost x the description slides to; it slides in from 600, where the closing phase parks
    /// it.
    /// </summary>
    float descEndPos;
    
    Vector2 keyPos;

    
    State state;
    
    int keyCount;
    public PVEMapItem parentMap;
    
    bool bFirstShow;
    
    public PVELock()
    {
    	emissionRate = 0.5f;
    	emissionDir = 1;
    	showDelay = 2.0f;
    	
    	BGMaxH = 110;
    	YellowMaxH = 88;
    	flashMaxH = 140;
    	
    	descEndPos = 117.4f;
    	
    	keyPos = Vector2.zero;
    }
    
    public bool IsFirst()
    {
    	return bFirstShow;
    }
    
    public void SetKeyShow(bool bFirst)
    {
    	bFirstShow = bFirst;
    }
    
    public State GetState()
    {
    	return state;
    }
    
    public void SetState(State param)
    {
    	state = param;
    }
    
    /// <summary>
    /// Restarts the fade-in: the icon stays transparent for param seconds, then keyAlpha ramps up.
    /// For example, BeginShow(2) gives 2 s of delay and then about 1 s of fade, because showDelay
    /// then falls at 1.5 per second down to -1.5.
    /// </summary>
    public void BeginShow(float param)
    {
    	state = State.showKey;
    	showDelay = param;
    }
    
    public void SetPos(float paramX, float paramY)
    {
    	keyPos.x = paramX;
    	keyPos.y = paramY;
    	
		lockIcon.rect.x = keyPos.x;
		lockIcon.rect.y = keyPos.y;
    }
    
    public override void Init()
    {
    	state = State.invisible;
		flashBg.SetVisible(false);
		
		// The glow overlay in Draw reuses the icon's own background texture, so the shader draws
		// over the same image.
		emissionLock = lockIcon.mystyle.normal.background;
		
		bFirstShow = true;
		
		desc.txt = fortress.Data.getArString("Pve.keyunlock");
    }
    
    public override void Update()
    {
    	switch(state)
    	{
    	case State.invisible:
    		{
    			if(visible)
    				visible = false;
    		}
    		break;
    	case State.showKey:
    		{
    			if(!visible)
    				visible = true;
    				
    			if(!lockIcon.visible)
    				lockIcon.SetVisible(true);
    			
    			// Resetting curTime and flashRate while showing means a later addKey starts from
    			// zero time and an untinted icon.
    			curTime = 0;
    			
    			flashRate = 1.0f;
    			// Once the delay runs out, showDelay goes negative and its magnitude doubles as
    			// the alpha. keyAlpha can briefly exceed 1 before it is pinned to 1.0 on the
    			// switch to normal.
    			if(showDelay < 0)
    			{
    				showDelay -= Time.deltaTime * 1.5f;
    				keyAlpha = 0 - showDelay;
    			}
    			else
    				showDelay -= Time.deltaTime;
    			
    			if(showDelay < -1.5f)
				{
					keyAlpha = 1.0f;
    				state = State.normal;
				}
    		}
    		break;
    	case State.normal:
    		{
    			
    		}
    		break;
    	case State.addKey:
    		{
    			if(!visible)
    				visible = true;
    				
    			keyAlpha = 1.0f;
    				
    			// curTime is the one clock for all addKey phases; each else-if subtracts the
    			// earlier phase lengths to get the time within its own phase.
    			curTime += Time.deltaTime;
    			if(curTime < keyFlashTime1)
    			{
    				flashRate += 10 * Time.deltaTime;
    				flashBg.SetVisible(false);
    				
    				GUI.color = Color.white;
        			descAlpha = 0;
    				
    				// After a 0.3 s pause the glow ramps up from 0.5 at 5/keyFlashTime1 per
    				// second, so it reaches 1.5 after a fifth of keyFlashTime1. Until then the
    				// plain icon is hidden and the shader overlay is drawn instead.
    				if(curTime > 0.3f)
    				{
    					emissionRate += 5.0f / keyFlashTime1 * Time.deltaTime;
    					if(emissionRate >= 1.5f)
    					{
    						lockIcon.SetVisible(true);
    						showEmission = false;
    					}
    					else
    					{
    						lockIcon.SetVisible(false);
    						showEmission = true;
    					}
    				
    					mat.SetFloat("_MyFloat", emissionRate);
    				}
    				else
    				{
    					lockIcon.SetVisible(true);
    					showEmission = false;
    				}
    			}
    			else if(curTime - keyFlashTime1 < keyAnimTime1)
    			{
    				showEmission = false;
    				emissionRate = 0.5f;
    				
    				if(!lockIcon.visible)
    					lockIcon.SetVisible(true);
    				
    				// The bars, flash and text start only in the last 60% of the grow-in phase.
    				if(curTime - keyFlashTime1 > keyAnimTime1 * 0.4f)
    				{
    					Anim_Con.SetVisible(true);
    					
    					// SmoothDamp aims past the cap (120 against 110), so the bar closes in
    					// quickly instead of creeping up on it. Once it is within 3 of the cap it
    					// snaps to BGMaxH.
    					if(blackBG.rect.height < BGMaxH - 3)
    						blackBG.rect.height = Mathf.SmoothDamp(blackBG.rect.height, 120, ref scaleBGVer, keyAnimTime1*0.12f);
    					else
    						blackBG.rect.height = BGMaxH;
    					
    					// Re-centering on y 55 each frame makes the bar open outward from its
    					// middle line.
    					blackBG.rect.y = 55 - blackBG.rect.height / 2;
    					
    					flashBg.SetVisible(true);
    					
    					descAlpha += 3 * Time.deltaTime;
    					
    					if(yeLineBg.rect.height < YellowMaxH - 3)
    						yeLineBg.rect.height = Mathf.SmoothDamp(yeLineBg.rect.height, 120, ref scaleYEVer, keyAnimTime1*0.12f);
    					else
    						yeLineBg.rect.height = YellowMaxH;
    					
    					yeLineBg.rect.y = 56 - yeLineBg.rect.height / 2;
    				}
    				
    				// The icon grows at 46 by 54 per second, keeping its 46:54 ratio, until its
    				// width passes 92.
    				if(lockIcon.rect.width <= 92)
    				{
    					lockIcon.rect.width = lockIcon.rect.width + 46 * Time.deltaTime;
    					lockIcon.rect.height = lockIcon.rect.height + 54 * Time.deltaTime;
    				}
    				lockIcon.rect.x = Mathf.SmoothDamp(lockIcon.rect.x, 60, ref refVerX, keyAnimTime1*0.4f);
    				lockIcon.rect.y = Mathf.SmoothDamp(lockIcon.rect.y, 285, ref refVerY, keyAnimTime1*0.4f);
    			}
    			else if(curTime - keyAnimTime1 - keyFlashTime1 < keyStayTime)
    			{
    				refVerX = 0;
    				refVerY = 0;
    				descAlpha = 1.0f;
    				// The description slides left at descVer per second and is clamped so it stops
    				// at descEndPos.
    				desc.rect.x -= descVer * Time.deltaTime;
    				desc.rect.x = Mathf.Clamp(desc.rect.x, descEndPos, 600);
    			}
    			else if(curTime - keyAnimTime1 - keyFlashTime1 - keyStayTime < keyAnimTime2)
    			{
    				// Collapsing toward -5 lets the height actually drop below 3, where it snaps
    				// to 0 and the container is hidden.
    				if(blackBG.rect.height > 3)
    					blackBG.rect.height = Mathf.SmoothDamp(blackBG.rect.height, -5, ref scaleBGVer, keyAnimTime2*0.12f);
    				else
    				{
    					blackBG.rect.height = 0;
    					Anim_Con.SetVisible(false);
    				}
    				blackBG.rect.y = 55 - blackBG.rect.height / 2;
    					
    				if(yeLineBg.rect.height > 3)
    					yeLineBg.rect.height = Mathf.SmoothDamp(yeLineBg.rect.height, -5, ref scaleYEVer, keyAnimTime2*0.12f);
    				else
    				{
    					Anim_Con.SetVisible(false);
    					yeLineBg.rect.height = 0;
    				}
    				yeLineBg.rect.y = 56 - yeLineBg.rect.height / 2;
    					
    				descAlpha -= 1.8f * Time.deltaTime;
    				
    				// The icon shrinks at the same rate it grew and snaps to the 46 by 54 base
    				// size.
    				if(lockIcon.rect.width > 46)
    				{
    					lockIcon.rect.width = lockIcon.rect.width - 46 * Time.deltaTime;
    					lockIcon.rect.height = lockIcon.rect.height - 54 * Time.deltaTime;
    				}
    				else
    				{
    					lockIcon.rect.width = 46;
    					lockIcon.rect.height = 54;
    				}
    				lockIcon.rect.x = Mathf.SmoothDamp(lockIcon.rect.x, 585, ref refVerX, keyAnimTime2*0.4f);
    				lockIcon.rect.y = Mathf.SmoothDamp(lockIcon.rect.y, 15, ref refVerY, keyAnimTime2*0.4f);
    			}
    			else if(curTime - keyAnimTime1 - keyFlashTime1 - keyStayTime - keyAnimTime2 < keyFlashTime1)
    			{
    				// Closing glow: the icon stays hidden and the overlay shows until emissionRate
    				// climbs from 0.5 past 1.5, which takes a quarter of keyFlashTime1.
    				emissionRate += 4.0f / keyFlashTime1 * Time.deltaTime;
    				
    				lockIcon.SetVisible(false);
    				
    				if(emissionRate >= 1.5f)
    					showEmission = false;
    				else
    					showEmission = true;
    				
    				mat.SetFloat("_MyFloat", emissionRate);
    			}
    			else 
    			{
    				emissionRate = 0.5f;
    				
    				// Sequence finished: touch is re-enabled on chapterSub of the menu registered
    				// as PVEMapMenu, if that menu exists.
    				PVEMapMenu pve = (PVEMapMenu)MenuMgr.instance.getMenu("PVEMapMenu") as PVEMapMenu;
					if(pve != null)
						pve.chapterSub.DisableTouch(false);
    				
    				Anim_Con.SetVisible(false);
			    					// Parking the description at 600 gives the next slide-in its
			    					// starting point.
			    					desc.rect.x = 600;
    				state = State.addDone;
    			}
    		}
    		break;
    	case State.addDone:
    		{
    			// Clears the timer and tint before the lock hides.
    			curTime = 0;
    			flashRate = 1.0f;
    			
    			state = State.invisible;
    		}
    		break;
    	}
    }
    
    public override int Draw()
    {
        if (!visible) return 0;

        GUI.BeginGroup(rect);

        Color oColor = GUI.color;
        
        // Anim_Con draws at 70% opacity, while desc and both flash labels share the fading
        // descAlpha.
        GUI.color = new Color(1,1,1,0.7f);
        Anim_Con.Draw();
        
        GUI.color = new Color(1, 1, 1, descAlpha);
        desc.Draw();
        flashBg.Draw();
		flashPoint.Draw();
		
		// flashRate scales the icon's RGB to brighten it during the first glow, and keyAlpha
		// carries the fade-in.
		GUI.color = new Color(oColor.r * flashRate, oColor.g * flashRate, oColor.b * flashRate, keyAlpha);
    	lockIcon.Draw();
    	GUI.color = oColor;
    	
    	if(showEmission)
		{
			// The overlay rect extends past the icon by 1 px left, 22 up, 21 wider and 28 taller.
			Rect tRect = new Rect(lockIcon.rect);
			tRect.x -= 1;
			tRect.y -= 22;
			tRect.width += 21;
			tRect.height += 28;
			Graphics.DrawTexture(tRect, emissionLock, mat);
		}
		
        GUI.EndGroup();

        return 0;
    }
}
