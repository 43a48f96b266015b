/*
 * Each frame, once GameMain exists, shows or hides every child renderer, inactive ones included,
 * according to the type set by SetBuildingType.
 */
using System;
using UnityEngine;

[System.Serializable]
public class StarEffect : MonoBehaviour
{
    public int BType;

    public StarEffect()
    {
        BType = -1;
    }

    public virtual void Start()
    {
    }

    /// <summary>
    /// Type 99 is always shown. Types 11 and 7 show only while the skill system is open and FTE
    /// step 10 or 11 respectively is not complete; the FTE manager is asked only when the system is
    /// open. Every other type, including the default -1, is hidden.
    /// </summary>
    private void SwitchOff()
    {
        bool active = false;

        switch (this.BType)
        {
            case 11:
                bool showForFte10 = GeneralSkillManager.SysOpen;
                if (showForFte10)
                    showForFte10 = ServiceLocator.GetNewFteMgr().IsNotFTEComplete(10);
                active = showForFte10;
                break;
            case 99:
                active = true;
                break;
            case 7:
                bool showForFte11 = GeneralSkillManager.SysOpen;
                if (showForFte11)
                    showForFte11 = ServiceLocator.GetNewFteMgr().IsNotFTEComplete(11);
                active = showForFte11;
                break;
            default:
                active = false;
                break;
        }
        foreach (Renderer markerRenderer in this.GetComponentsInChildren<Renderer>(true))
            markerRenderer.enabled = active;
    }

    public virtual void Update()
    {
        StarEffect starEffect = this;
        if (GameMain.instance() != null)
        {
            starEffect.SwitchOff();
        }
    }

    public virtual void SetBuildingType(int type)
    {
        BType = type;
    }
}
