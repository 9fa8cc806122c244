/// <summary>
/// Three modes with implicit values 0, 1 and 2; an unassigned ControlMode field holds Normal, the
/// zero value.
/// </summary>
public enum ControlMode
{
	Normal,
	Bot,
	Pause
}
