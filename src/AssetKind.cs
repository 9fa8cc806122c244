/// <summary>
/// The images an encrypted song package may hold.
/// </summary>
[System.Flags]
public enum AssetKind
{
	ALBUM_ART = 0x2,
	BACKGROUND = 0x4
}
