/// <summary>
/// One highway look: a built-in resource or a file, an image or a video with its settings.
/// </summary>
public class HighwayData
{
	public bool isResource;

	public string path;

	public string name;

	public bool isVideoHighway;

	public VideoHighwaySettings videoHighwaySettings;
}
