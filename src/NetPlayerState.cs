/*
 * Carries one networked player's chart state: a timestamp, a slot, a ready flag and X/Y offsets
 * behind plain get/set properties, plus a read-only NetId taken from Info's ButtonMask.
 */
using StrikeCore;
using UnityEngine;
using UnityEngine.UI;

using TMPro;
public class NetPlayerState : ChartItem
{
	public Note Info;
	private float offsetX;
	private float offsetY;
	private uint timestamp;

	private int slot;

	private bool isReady;

	public uint Timestamp
	{
		get { return timestamp; }
		set { timestamp = value; }
	}

	public int Slot
	{
		get { return slot; }
		set { slot = value; }
	}

	public bool IsReady
	{
		get { return isReady; }
		set { isReady = value;}
	}

	public ushort NetId
	{
		// Reads Info on every call, so Info must be assigned before NetId is used.
		get { return Info.ButtonMask; }
	}

	public bool GetReady()
	{
		return isReady;
	}

	public float OffsetX
	{
		get { return offsetX; }
		set { offsetX = value; }
	}

	public float OffsetY
	{
		get { return offsetY; }
		set { offsetY = value; }
	}

}
