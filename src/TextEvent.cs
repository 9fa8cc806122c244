/*
 * Plain record of a chart text event: its text, label, time, length and index.
 */
using System;

public class TextEvent
{
	public string Text;

	public string Label;

	public double Time;

	public double Length;

	public int Index;
}
