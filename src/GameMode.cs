/// <summary>
/// Five modes numbered 0 to 4 in order; GameModePacket sends that number as a byte, so reordering
/// them changes what peers read.
/// </summary>
public enum GameMode
{
	Quickplay,
	Single,
	StandardVersus,
	Story,
	Hidden
}
