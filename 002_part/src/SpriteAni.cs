/*
 * Plays a sequence of frame names from one sprite sheet. Play and Stop toggle playback, Update
 * advances currentFrame from accumulated Time.deltaTime, and Draw paints the current frame's tile
 * at rect while enabled.
 */
using System;
using UnityEngine;

// 序列帧动画
[Serializable]
public class SpriteAni
{
	// 资源
	public SELSARENSprite sprite = null;
	// 帧名序列
	public string[] sequence;
	// 帧频率
	public int fps;
	// 当前帧索引
	public int currentFrame;
	// 绘制位置
	public Rect rect;

	public float msPerFrame;
	// 距上次播放之间经历的时间
	public float time;
	
	public int totalFrames;
	
	public bool isPlaying;
	public bool isLooping;
	
	public bool isEnabled;
	
	public SpriteAni(SELSARENSprite sprite, string[] sequence, Rect rect, int fps)
	{
		this.sprite = sprite;
		this.sequence = sequence;
		this.fps = fps;
		this.currentFrame = 0;
		this.rect = rect;
		
		// Holds 1/fps, the length of one frame in seconds, which is the unit of Time.deltaTime;
		// for example, fps 10 gives 0.1.
		this.msPerFrame = 1.0f / fps;
		this.totalFrames = sequence.Length;
		
		isPlaying = false;
		isEnabled = true;
	}
	
	public virtual void SetPos(Vector2 value)
	{
		rect = new Rect(value.x, value.y, rect.width, rect.height);
	}
	
	public virtual object Rect { set { rect = (Rect)value; }}
	
	public virtual object Enabled { set { isEnabled = (bool)value; }}
	
	public virtual void Play(bool isLooping)
	{
		isPlaying = true;
		this.isLooping = isLooping;
	}
	
	public virtual void Stop()
	{
		isPlaying = false;
	}
	
	public virtual void Draw()
	{
		if(isEnabled)
			sprite.Draw(sequence[currentFrame], rect);			
	}
	
	public virtual void Update()
	{
		if (isPlaying)
		{
			time += Time.deltaTime;
			// The frame index is elapsed time divided by frame length. At fps 10, a time of 0.45
			// gives frame 4; with four frames and looping on, 4 % 4 wraps back to frame 0.
			int frame = (int)(time / msPerFrame);
			
			// A non-looping animation stops once frame reaches totalFrames. It then holds the last
			// frame of the sequence.
			if ((frame >= totalFrames) && (!isLooping))
			{
				isPlaying = false;
				currentFrame = totalFrames - 1;
			}
			else
			{
				currentFrame = frame % totalFrames;
			}
		}
	}
}
