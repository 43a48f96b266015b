/*
 * Turns touch and mouse input of one UICamera on or off from two counters, the global
 * NGUIInputGlobalCtrl state and a local one, and allows input only when both are at 0 or above.
 */
using UnityEngine;

public class NGUITouchSwitch : MonoBehaviour
{
	[SerializeField]
	private UICamera uicamera;

    private int mInputBlockNum = 0;

    void Awake()
    {
        if (uicamera == null)
        {
            // Without an assigned camera, the first UICamera on this object or its children is
            // used.
            uicamera = GetComponentInChildren<UICamera>();
        }
    }

	void OnEnable()
    {
        if (uicamera != null)
        {
            DoEnableInput();
        }
	}

	public bool IsEnableInputLocal 
	{
		get { return mInputBlockNum >= 0; }
	}
	
	public void OnGlobalEnableInput()
	{
		DoEnableInput ();
	}
	
	private void DoEnableInput()
	{
		bool enable = NGUIInputGlobalCtrl.IsNGUIInputEnable && IsEnableInputLocal;
		if(uicamera)
		{
			uicamera.useTouch = enable;
			uicamera.useMouse = enable;
		}
	}
	
	private void EnableInput(bool enable)
	{
		mInputBlockNum += enable ? 1 : -1;
		DoEnableInput ();
	}
	
	public void EnableInput()
	{
		EnableInput(true);
	}
	
	public void DisableInput()
	{
		EnableInput(false);
	}
	
	public bool IsEnableInput()
	{
		// Reports the camera's current touch flag, not the counter.
		return uicamera.useTouch;
	}
}
