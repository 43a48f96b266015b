/*
 * Holds the overlay camera and a collider toggled as a screen mask; the camera renders only when
 * Draw is called.
 */
using UnityEngine;
using fortress;
using fortress.Views.Common;

public class NewFteRender : MonoBehaviour
{
    [SerializeField]
    private Camera mCamera;

    [SerializeField]
    private Collider mScreenCollider;

    public void Init()
    {
        if (mCamera == null)
        {
            mCamera = this.GetComponentInChildren<Camera>();
        }

        if (mCamera != null)
        {
            // Fixes the aspect ratio to the width and height in UIConstants instead of the device
            // screen.
            mCamera.aspect = (float)UIConstants.SCREEN_WIDTH / (float)UIConstants.SCREEN_HEIGHT;
        }

        if (mScreenCollider == null)
        {
            mScreenCollider = this.GetComponentInChildren<Collider>();
        }
    }

    public void EnableScreenMask(bool enable)
    {
        // Init must run first so that the collider has been looked up.
        mScreenCollider.enabled = enable;
    }

    public void Draw()
    {
        if (mCamera != null)
            mCamera.Render();
    }

}
