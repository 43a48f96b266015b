/*
 * Displays a level badge: SetLevel splits the level number into two digit sprites, places the
 * digit and star objects according to whether there is a tens digit and any stars, and picks a
 * race-specific shield sprite. SetLight later swaps only the shield between its normal and
 * highlighted variants. It reuses the raceId stored by SetLevel, so SetLevel should run first to
 * get the right race.
 */
using System;
using UnityEngine;

[System.Serializable]
public class LevelObj : MonoBehaviour {
    public GameObject h, l, star, shield;

    /// <summary>
    /// Race suffix for shield sprite names; it stays 1 until SetLevel supplies one.
    /// </summary>
    private int raceId = 1;
    private bool highLight;

	public virtual void Start() {
	}
	
	public virtual void Update() {
	}

    public virtual void SetLevel(int level, int stars, int rId) {
        name = "level";

        // For level 37, high is 3 and low is 7, giving sprites lv3 and lv7; for level 5, high is
        // 0, so h still receives lv0 but is moved to y -17 below.
        int high = level / 10;
        int low = level % 10;
        raceId = rId;

        // DontRequireReceiver lets these calls pass silently when the target has no SetSprite
        // handler.
        l.SendMessage("SetSprite", "lv" + low, SendMessageOptions.DontRequireReceiver);
        h.SendMessage("SetSprite", "lv" + high, SendMessageOptions.DontRequireReceiver);

        Vector3 pos;
        if (high > 0)
        {
            pos = l.transform.localPosition;
            pos.x = 0.1f;
            l.transform.localPosition = pos;
			pos = star.transform.localPosition;
			pos.y = 1;
			star.transform.localPosition = pos;
			pos = h.transform.localPosition;
			pos.y = 1;
			h.transform.localPosition = pos;
        }
        else
        {
            pos = l.transform.localPosition;
            pos.x = 0;
            l.transform.localPosition = pos;
			pos = h.transform.localPosition;
			pos.y = -17;
			h.transform.localPosition = pos;
			pos = star.transform.localPosition;
			pos.y = -1;
			star.transform.localPosition = pos;
        }

        // This block sets the star's y again, so the star's final height depends only on stars and
        // not on the digit branch above; with stars shown, both digits move to z -0.1.
        if (stars > 0)
        {
            pos = l.transform.localPosition;
            pos.z = -0.1f;
            l.transform.localPosition = pos;
			pos = h.transform.localPosition;
			pos.z = -0.1f;
			h.transform.localPosition = pos;
			star.SendMessage("SetSprite", "Star" + stars, SendMessageOptions.DontRequireReceiver);
			pos = star.transform.localPosition;
			pos.y = 1;
			star.transform.localPosition = pos;
        }
        else
        {
			pos = star.transform.localPosition;
			pos.y = -17;
			star.transform.localPosition = pos;
			pos = l.transform.localPosition;
			pos.z = 0;
			l.transform.localPosition = pos;
			pos = h.transform.localPosition;
			pos.z = 0;
			h.transform.localPosition = pos;
        }
        shield.SendMessage("SetSprite", shieldBackground(), SendMessageOptions.DontRequireReceiver);
    }

    public virtual void SetLight(bool l) {
        highLight = l;

        shield.SendMessage("SetSprite", shieldBackground(), SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// For example, raceId 2 gives Shield_light_2 when highlighted and Shield_2 otherwise.
    /// </summary>
    private string shieldBackground() {
        if (highLight == true) {
            return string.Format("Shield_light_{0}", raceId);
        } else {
            return string.Format("Shield_{0}", raceId);
        }
    }
	
	public virtual void Main() {}
}
