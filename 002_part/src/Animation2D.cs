/*
 * Plays a frame animation on the renderer by swapping its main texture for a texture looked up by
 * imgName followed by a frame number from 1 to frameCnt. Update moves one frame for every
 * 1/frameRate seconds. It either wraps to frame 1 or bounces back and forth, and it counts
 * finished passes down to a stop that restart clears.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[System.Serializable]
public class Animation2D : MonoBehaviour
{
    public float frameRate;
    public int frameCnt;
    public string imgName;
    public bool backward;
    /// <summary>
    /// Pass counter: -1 loops forever, a positive value drops by one at each turn at either end,
    /// and 0 stops the animation at the next turn.
    /// </summary>
    public int loopCnt;
    private int curFrameIndex;
    private bool isOver;
    private float time;
    private int delta;

    public Animation2D()
    {
        frameRate = 15;
        frameCnt = 8;
        backward = true;
        loopCnt = -1;
        curFrameIndex = 1;
        delta = 1;
    }

    public virtual void Start()
    {
        Texture texture = TextureConfig.instance().LoadTextureByKey(RuntimeServices.op_Addition(imgName, curFrameIndex), TextureType.Battle);
        // Overrides any value set in the inspector, so playback always runs at 15 frames per
        // second, about 0.067 s per frame.
        frameRate = 15;
        this.renderer.material.SetTexture("_MainTex", texture);
    }

    public virtual void Update()
    {
        if (isOver)
            return;
        // time counts down, and each time it goes below zero there is one frame step and
        // 1/frameRate is added back. A long pause therefore advances at most one frame per Update.
        time -= Time.deltaTime;
        if (!(time >= 0))
        {
            curFrameIndex += delta;
            if (curFrameIndex > frameCnt)
            {
                if (!backward)
                {
                    curFrameIndex = 1;
                    delta = 1;
                }
                else
                {
                    delta = -1;
                    // Bounce example with frameCnt 8: the frames run 7, 8, then 9 is past the end,
                    // so the index becomes 7 and counts down to 1. Frame 0 then turns it back to
                    // 2, so each end frame is shown once per turn. With frameCnt 1 the index stays
                    // on 1.
                    curFrameIndex = frameCnt <= 1 ? 1 : frameCnt - 1;
                }
                // When the count reaches 0 here, isOver is set, but the texture for the turned
                // frame below is still applied once.
                if (loopCnt == 0)
                    isOver = true;
                else if (loopCnt > 0)
                    loopCnt--;
            }
            else if (curFrameIndex < 1 && backward)
            {
                delta = 1;
                curFrameIndex = frameCnt <= 1 ? 1 : 2;
                if (loopCnt == 0)
                    isOver = true;
                else if (loopCnt > 0)
                    loopCnt--;
            }
            time += 1 / frameRate;
            Texture texture = TextureConfig.instance().LoadTextureByKey(RuntimeServices.op_Addition(imgName, curFrameIndex), TextureType.Battle);
            this.renderer.material.SetTexture("_MainTex", texture);
        }
    }

    public virtual void restart()
    {
        // Leaves delta and loopCnt unchanged, so a bouncing animation resumes in its last
        // direction.
        isOver = false;
        curFrameIndex = 1;
        time = 0;
    }

    public virtual bool isEnd()
    {
        return isOver;
    }
}
