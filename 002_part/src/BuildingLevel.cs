/*
 * Draws a two-digit level badge from sprites. SetLevel stores the level, stars and race.
 * UpdateSprites shows the level as a tens sprite and a units sprite, shows a star sprite when
 * stars is above zero, and sets a race shield. SetLight swaps only the shield. Sprites are sent by
 * SendMessage, so an object with no SetSprite receiver is skipped without error.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[System.Serializable]
public class BuildingLevel : MonoBehaviour
{
    public GameObject h;
    public GameObject l;
    public GameObject star;
    public GameObject shield;
    int raceId = 1;
    bool highLight = false;
    int level;
    int stars;

    public virtual void Awake()
    {
        // The fixed name lets path lookups ending in "level" find this object.
        this.name = "level";
    }

    public virtual void Start()
    {
        UpdateSprites();
    }

    /// <summary>
    /// Only stores the values; nothing is redrawn until UpdateSprites runs, which Start does once.
    /// </summary>
    public virtual void SetLevel(int level, int stars, int rId)
    {
        this.level = level;
        this.stars = stars;
        raceId = rId;
    }

    public virtual void UpdateSprites()
    {
        // Level 23 gives hLv 2 and lLv 3, so the sprites are "lv2" and "lv3". Level 7 gives hLv 0,
        // which hides the tens digit and moves the units digit to x 0.
        int hLv = level / 10;
        int lLv = level % 10;
        l.SendMessage("SetSprite", "lv" + lLv, SendMessageOptions.DontRequireReceiver);
        h.SendMessage("SetSprite", "lv" + hLv, SendMessageOptions.DontRequireReceiver);

        if (hLv > 0)
        {
            float orignalX = 0.06875069f;
            Vector3 localPosition = l.transform.localPosition;
            localPosition.x = orignalX;
            l.transform.localPosition = localPosition;
            h.gameObject.SetActive(true);
        }
        else
        {
            int orignalX = 0;
            Vector3 localPosition = l.transform.localPosition;
            localPosition.x = orignalX;
            l.transform.localPosition = localPosition;
            h.gameObject.SetActive(false);
        }

        if (stars > 0)
        {
            star.gameObject.SetActive(true);
            star.SendMessage("SetSprite", "Star" + stars, SendMessageOptions.DontRequireReceiver);
        }
        else
            star.gameObject.SetActive(false);

        shield.SendMessage("SetSprite", this.shieldBackground(), SendMessageOptions.DontRequireReceiver);
    }

    public virtual void SetLight(bool l)
    {
        highLight = l;
        shield.SendMessage("SetSprite", this.shieldBackground(), SendMessageOptions.DontRequireReceiver);
    }

    string shieldBackground()
    {
        bool a = true;
        // With highLight set the result is "Shield_light_" plus the race id, otherwise "Shield_"
        // plus the race id.
        return (highLight != a) ? string.Format("Shield_{0}", raceId) : string.Format("Shield_light_{0}", raceId);
    }
}
