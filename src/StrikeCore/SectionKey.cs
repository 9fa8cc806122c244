namespace StrikeCore
{
	/// <summary>
	/// A handle to one section of one registered config file. The file key is null for settings that are never saved.
	/// </summary>
	public struct SectionKey
	{
		public readonly string FileKey;

		public readonly string Section;

		public SectionKey(string fileKey, string section)
		{
			FileKey = fileKey;
			Section = section;
		}
	}
}
