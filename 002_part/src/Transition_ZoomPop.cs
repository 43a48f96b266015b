/*
 * Fades in and zooms the next menu, and fades out and shrinks the current menu. StartTrans must
 * run first to capture both menus, their colors and their rects. Each update then moves the menu
 * relative to the captured rect. Once m_bFin is set, both menu references are cleared.
 */
using System;
using UnityEngine;

[Serializable()]
public class Transition_ZoomPop : Transition
{
    public override void FadeinUpdate()
    {
        if (IsFin()) return;

        alpha += 30;
        timer += 1;

        // Scale is measured against 256 as full size. At timer 1 the ease gives about 117. Near
        // timer 12 it overshoots to about 269, and on the fifteenth call it snaps to 256.
        m_scale = easeOut(timer, 60.0f, 200.0f, 15.0f);
	
        if ( timer >= 15.0f)
        {
            alpha = 255;
            m_scale = 256;

            m_bFin = true;
        }

        float scale = 1.0f * m_scale / 256;

        m_nextMenuColor.a = 1.0f * alpha / 255;
        m_nextMenu.SetColor(m_nextMenuColor);
        m_nextMenu.SetScale(1.0f * m_scale / 256);
        // For example, at scale 0.5 with x = 100 and width 200, x becomes (100 + 50) / 0.5 = 300.
        m_nextMenu.rect.x = (rectNextMenu.x + (1-scale) * rectNextMenu.width / 2) / scale;
        m_nextMenu.rect.y = (rectNextMenu.y + (1-scale) * rectNextMenu.height / 2) / scale;
	
        if(m_bFin)
        {
            if(m_nextMenu != null)
                m_nextMenu.SetDisabled(false);
		    m_curMenu = null;
		    m_nextMenu =null;
        }
    }

    float easeOut(float t, float  b, float c, float d) 
    {
		float s=1.70158f;
		// The ease maps t from [0, d] onto [-1, 0]. It returns b at t = 0 and b + c at t = d, and
		// s controls how far it overshoots in between.
		t=t/d-1;
		
		return c*(t*t*((s+1)*t + s) + 1) + b;
	}

    public override void StartTrans(UIObject curMenu, UIObject nextMenu)
    {
        m_nextMenu = nextMenu;
        m_curMenu = curMenu;

        if (m_nextMenu != null)
            m_nextMenuColor = m_nextMenu.GetColor();

        if (m_curMenu != null)
            m_curMenuColor = m_curMenu.GetColor();

        alpha = 0;
        m_scale = 1;
        timer = 0;

        if (curMenu != null)
            rectCurMenu = curMenu.rect;

        if (m_nextMenu != null)
            rectNextMenu = m_nextMenu.rect;

        m_bFin = false;
    }

    public override void FadeoutUpdate()
    {
	    alpha += 30;
	    FadeoutPercent ( (int)alpha);
    }

    protected override void FadeoutPercent(int alpha)
    {
	    if ( IsFin())return;
	
	    // The alpha argument is used directly as the shrink amount. FadeoutUpdate passes 30, 60,
	    // 90, then 120; the 120 crosses 100 and finishes. The first call gives scale 1 - 30/256 ≈
	    // 0.88.
	    m_scale = alpha;
	
	    if ( alpha >= 100 )
	    {
		    alpha = 255;
		    m_scale = 255;
                m_curMenu.enabled = false;

                if (m_nextMenu != null)
                {
                    m_nextMenu.enabled = true;
                    m_nextMenu.SetDisabled(false);
                }

		    m_curMenu.SetVisible ( false);

            if(m_curMenu is Menu)
                (m_curMenu as Menu).OnPopOver();

		    m_bFin = true;
	    }
	
	    m_curMenuColor.a = 1.0f - 1.0f*alpha/255;
	    m_curMenu.SetColor(m_curMenuColor);
	    m_curMenu.SetScale(1.0f - 1.0f*m_scale/256);
	
	    float scale =1.0f - 1.0f * m_scale / 256;
	    m_curMenu.rect.x = (rectCurMenu.x + (1-scale) * rectCurMenu.width / 2) / scale;
	    m_curMenu.rect.y = (rectCurMenu.y + (1-scale) * rectCurMenu.height / 2) / scale;
	
	    if ( m_bFin )
	    {
            if (m_curMenu != null)
                m_curMenu.SetVisible(false);

            if (m_nextMenu != null)
                m_nextMenu.SetDisabled(false);

		    m_curMenu.rect.x = rectCurMenu.x;
		    m_curMenu.rect.y = rectCurMenu.y;
		    m_curMenu =null;
		    m_nextMenu =null;
	    }
    }

    public override void FadeOut2End()
    {
        // Passing 255 takes the finishing branch at once, unless IsFin already returns true.
        FadeoutPercent(255);
    }

    bool hiding;
    float eclipseTime;
    float alpha;
    Color m_nextMenuColor ;
    Color m_curMenuColor ;
    float m_scale;
    float speed;
    float timer;
}
