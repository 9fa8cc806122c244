/*
 * Plays a sprite-frame animation on the attached SpriteRenderer and tints it with one of two
 * colours. Update advances frames at a fixed interval while isPlaying is set, counting passes
 * until LoopCount ends playback. The public methods only set the frame index, loop count, playing
 * flag, sprite and colour that Update reads, and most of them do nothing while the GameObject is
 * inactive itself.
 */
using UnityEngine;

public class Animator : MonoBehaviour
{
	private SpriteRenderer spriteRenderer;

	private int frameIndex;

	public Sprite[] Frames;

	private bool isPlaying;

	private float timer;

	public Color OffColor;

	public Color OnColor;

	public int LoopCount;

	private int loopsCompleted;

	public bool PlayOnAwake;

	/// <summary>
	/// Seconds each frame stays on screen; Update may advance several frames in one call when a
	/// frame took longer than this.
	/// </summary>
	public float FrameInterval = 0.01f;

	public void Resume()
	{
		isPlaying = true;
	}

	public void Unpause()
	{
		isPlaying = true;
	}

	/// <summary>
	/// Every method that touches spriteRenderer depends on this lookup having run first.
	/// </summary>
	private void Start()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
		if (PlayOnAwake)
		{
			Rewind();
		}
	}

	public void ApplyColorAndRestart(bool isOn)
	{
		ApplyColor(isOn);
		RestartPlayback();
	}

	public void ApplyColorAndPlayFromStart(bool isOn)
	{
		ApplyColor(isOn);
		Rewind();
	}

	public void Pause()
	{
		isPlaying = false;
	}

	/// <summary>
	/// Clears the sprite but keeps playing, and sets the index to 1, so the next frame shown is the
	/// second one.
	/// </summary>
	public void ShowBlankFrame()
	{
		frameIndex = 1;
		spriteRenderer.sprite = null;
		isPlaying = true;
	}

	public void BlankOnEnable()
	{
		if (base.gameObject.activeSelf && isPlaying)
		{
			ShowBlankFrame();
		}
	}

	public void StopIfPlaying()
	{
		if (base.gameObject.activeSelf && isPlaying)
		{
			Stop();
		}
	}

	public void ResumePlayback()
	{
		isPlaying = true;
	}

	public void MarkPlaying()
	{
		isPlaying = true;
	}

	public void ApplyColorAndReplay(bool isOn)
	{
		ApplyColor(isOn);
		Rewind();
	}

	public void StartPlayback()
	{
		isPlaying = true;
	}

	public void RestartPlayback()
	{
		if (base.gameObject.activeSelf)
		{
			frameIndex = 0;
			loopsCompleted = 0;
			StartPlayback();
		}
	}

	public void BlankOnDisable()
	{
		if (base.gameObject.activeSelf && isPlaying)
		{
			ShowBlankFrame();
		}
	}

	public void SetColorState(bool isOn)
	{
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		if (isOn)
		{
			spriteRenderer.color = OnColor;
		}
		else
		{
			spriteRenderer.color = OffColor;
		}
	}

	public void StopOnEnable()
	{
		if (base.gameObject.activeSelf && isPlaying)
		{
			Stop();
		}
	}

	public void ApplyColorAndRewind(bool isOn)
	{
		ApplyColor(isOn);
		Rewind();
	}

	/// <summary>
	/// Does the same as RestartPlayback; neither one resets the timer, so the leftover time carries
	/// into the next frame.
	/// </summary>
	public void Rewind()
	{
		if (base.gameObject.activeSelf)
		{
			frameIndex = 0;
			loopsCompleted = 0;
			MarkPlaying();
		}
	}

	public void StopOnDisable()
	{
		if (base.gameObject.activeSelf && isPlaying)
		{
			Stop();
		}
	}

	/// <summary>
	/// Does the same as SetColorState.
	/// </summary>
	public void ApplyColor(bool isOn)
	{
		if (base.gameObject.activeSelf)
		{
			if (isOn)
			{
				spriteRenderer.color = OnColor;
			}
			else
			{
				spriteRenderer.color = OffColor;
			}
		}
	}

	/// <summary>
	/// Clears the sprite, so nothing is drawn until playback starts again.
	/// </summary>
	public void Stop()
	{
		frameIndex = 0;
		spriteRenderer.sprite = null;
		isPlaying = false;
	}

	public void SetColorStateAndRestart(bool isOn)
	{
		SetColorState(isOn);
		RestartPlayback();
	}

	public void SetColorStateAndRewind(bool isOn)
	{
		SetColorState(isOn);
		Rewind();
	}

	/// <summary>
	/// With FrameInterval 0.01 and a delta of 0.025 seconds, the loop runs twice and leaves 0.005
	/// in the timer.
	/// </summary>
	private void Update()
	{
		if (!isPlaying)
		{
			return;
		}
		timer += Time.deltaTime;
		while (timer >= FrameInterval)
		{
			timer -= FrameInterval;
			// The wrap is checked before a frame is drawn, so after the last frame one more
			// interval passes before the loop count is checked.
			if (frameIndex >= Frames.Length)
			{
				frameIndex = 0;
				loopsCompleted++;
				// LoopCount -1 loops forever. With three frames and LoopCount 2, each frame is
				// shown twice, then the second wrap stops playback.
				if (loopsCompleted >= LoopCount && LoopCount != -1)
				{
					Stop();
					break;
				}
			}
			spriteRenderer.sprite = Frames[frameIndex];
			frameIndex++;
		}
	}
}
