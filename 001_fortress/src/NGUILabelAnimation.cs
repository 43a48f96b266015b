/*
 * Types a string into a UILabel a few characters at a time. PlayTextAnimation attaches the
 * component if needed, stores the text and speed and enables it; Update then grows the visible
 * prefix with elapsed time until the whole string shows and the component disables itself. Stop
 * jumps straight to the full text.
 */
using UnityEngine;

public class NGUILabelAnimation : MonoBehaviour
{
    [SerializeField]
    private UILabel mLabel;
    [SerializeField]
    private int mSpeed = 20;

    private string mContent = string.Empty;
    private int mContentLen;
    private bool mIsAnimationPlaying;
    private float mAnimationTime;
    private int mCurIndex;

    private void Init(string content, int speed)
    {
        mSpeed = speed;
        mContent = content;
        mContentLen = content.Length;
        if (mLabel == null)
        {
            mLabel = base.gameObject.GetComponent<UILabel>();
        }
    }

    public void Play()
    {
        if (string.IsNullOrEmpty(mContent))
        {
            return;
        }
        if (mLabel == null)
        {
            return;
        }

        mAnimationTime = 0f;
        mCurIndex = 0;
        mIsAnimationPlaying = true;

        // Update only runs while the component is enabled, so enabling here is what starts the
        // reveal.
        this.enabled = true;
    }

    public void Stop()
    {
        this.enabled = false;
        mLabel.text = mContent;
    }

    void Update()
    {
        if (mIsAnimationPlaying && mCurIndex < mContentLen)
        {
            mAnimationTime += Time.deltaTime;
            // The prefix length comes from total elapsed time rather than a per-frame step: at
            // speed 20, 0.26 seconds gives floor(5.2) = 5 characters, whatever the frame rate.
            mCurIndex = Mathf.FloorToInt(mAnimationTime * mSpeed);
            if (mCurIndex >= mContentLen)
            {
                mCurIndex = mContentLen;
                this.Stop();
            }
            mLabel.text = mContent.Substring(0, mCurIndex);
        }
    }

    public static void PlayTextAnimation(UILabel label, string content, int speed)
    {
        NGUILabelAnimation labelAni = label.GetComponent<NGUILabelAnimation>();
        if (labelAni == null)
        {
            labelAni = label.gameObject.AddComponent<NGUILabelAnimation>();
        }
        if (labelAni == null)
        {
            return;
        }
        labelAni.Init(content, speed);
        labelAni.Play();
    }

    public static bool StopTextAnimation(UILabel label)
    {
        NGUILabelAnimation labelAni = label.GetComponent<NGUILabelAnimation>();
        if (labelAni == null)
        {
            return false;
        }
        // A disabled component means the reveal already finished or was stopped, so there is
        // nothing to cut short and false is returned.
        if (!labelAni.enabled)
        {
            return false;
        }
        labelAni.Stop();
        return true;
    }
}
