/*
 * Holds one lazily created shared instance and a static SysOpen flag. OnRestart clears only the
 * instance, so the next Instance() call makes a new one while SysOpen keeps its value.
 */
using UnityEngine;
using fortress.Models.GeneralSkill;
using fortress;

public class GeneralSkillManager : MonoBehaviour
{
    private static GeneralSkillManager _instance;
    private static bool sysOpen;
    public GeneralSkillManager() { }

    public static GeneralSkillManager Instance()
    {
        if(_instance == null)
        {
            _instance = new GeneralSkillManager();
        }
        return _instance;
    }

    private static void OnRestart()
    {
        _instance = null;
    }

    public static bool SysOpen
    {
        get { return sysOpen; }
        set { sysOpen = value; }
    }
}
