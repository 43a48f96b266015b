/*
 * Keeps one scene-wide counter that decides whether NGUI input is allowed, and pushes each change
 * to the NGUITouchSwitch of every UI root so it re-evaluates its camera.
 */
using UnityEngine;

public class NGUIInputGlobalCtrl : SingletonMonoBehaviour<NGUIInputGlobalCtrl>
{
    /// <summary>
    /// Starts at 0; each disable subtracts 1 and each enable adds 1, and input counts as enabled
    /// while the value is 0 or above, so after two disables a single enable leaves it at -1 and
    /// still blocked.
    /// </summary>
    private int nguiInputBlockNum;

    public static bool IsNGUIInputEnable
    {
        get { return SingletonMonoBehaviour<NGUIInputGlobalCtrl>.Instance.nguiInputBlockNum >= 0; }
    }

    private void Awake()
    {
        nguiInputBlockNum = 0;
    }

    private void SetNGUIInputBlockNum(bool enable)
    {
        nguiInputBlockNum += enable ? 1 : -1;
    }

    public static void EnableNGUIInput(bool enable)
    {
        SingletonMonoBehaviour<NGUIInputGlobalCtrl>.Instance.SetNGUIInputBlockNum(enable);

        // Only active objects tagged UICamera whose camera handles 2D or 3D UI events are used,
        // and the switch is looked up on the camera's root transform.
        GameObject[] uicameraObjs = GameObject.FindGameObjectsWithTag("UICamera");
        foreach (GameObject goCam in uicameraObjs)
        {
            if (goCam != null)
            {
                if (goCam.activeSelf)
                {
                    UICamera uicamera = goCam.GetComponent<UICamera>();
                    if (uicamera != null)
                    {
                        if (uicamera.eventType == UICamera.EventType.UI_3D || uicamera.eventType == UICamera.EventType.UI_2D)
                        {
							NGUITouchSwitch nguiTouchSwitch = goCam.transform.root.GetComponent<NGUITouchSwitch>();
							if(nguiTouchSwitch != null)
							{
								nguiTouchSwitch.OnGlobalEnableInput();
							}
                        }
                    }
                }
            }
        }
    }
}
