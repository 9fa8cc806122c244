/*
 * Fetches a JSON build description from VersionUrl once at start, parses it into BuildVersion and
 * compares it with the Current fields to set UpdateAvailable and UpdateLink. The version string
 * holds the minor as the two characters after the last dot and the patch as any characters after
 * those, so "1.2203" reads as 1, 22, 3 and displays as "v1.22.3".
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

[System.Serializable]
public class BuildVersion
{
	public string version;
	public string download;
	public bool required;
	public string[] changeLog;

	public int MajorVersion()
	{
		return int.Parse(version.Substring(0, version.IndexOf('.')));
	}

	public int MinorVersion()
	{
		int index = version.LastIndexOf('.') + 1;

		return int.Parse(version.Substring(index, 2));
	}

	private string FormatPart(int value)
	{
		return string.Concat("", value);
	}

	public int PatchVersion()
	{
		int index = version.LastIndexOf('.') + 1;

		// With "1.22" the index plus two equals the length, so the patch is 0.
		if (index + 2 < version.Length)
			return int.Parse(version.Substring(index + 2));
		else
			return 0;
	}

	public string ToDisplayString()
	{
		string major = FormatPart(MajorVersion());
		string minor = FormatPart(MinorVersion());
		string patch = FormatPart(PatchVersion());

		return string.Concat("v", major, ".", minor, ".", patch);
	}
}

public class BuildCheck : MonoBehaviour
{

	public string VersionUrl;

	[HideInInspector]
	public string UpdateLink;

	// BuildVersion
	public int CurrentMajor;
	public int CurrentMinor = 22;
	public int CurrentPatch;

	// Tweaks
	public bool SkipCheck = false;

	[System.NonSerialized]
	public BuildVersion LatestBuild;

	[HideInInspector]
	public bool UpdateAvailable;

	private IEnumerator FetchVersion()
	{
		UnityWebRequest request = UnityWebRequest.Get(VersionUrl);

		yield return request.SendWebRequest();

		if (!request.isNetworkError)
		{
			try
			{
				// On malformed JSON, JsonUtility throws ArgumentException; the message is printed
				// and LatestBuild keeps its prior value.
				LatestBuild = JsonUtility.FromJson<BuildVersion>(request.downloadHandler.text);
			}
			catch (System.ArgumentException ex)
			{
				print(ex.Message);
			}

			if (LatestBuild != null)
			{
				// After one frame, UpdateAvailable is set if the latest major is higher, if the
				// latest minor is higher and the major is not lower, or if the patch is higher and
				// neither is lower; for example, current 1.22.0 against 1.22.3 sets it.
				yield return null;
				// Major
				if (CurrentMajor <= LatestBuild.MajorVersion())
				{
					// Minor
					if (CurrentMinor <= LatestBuild.MinorVersion())
					{
						// Patch
						if (CurrentPatch < LatestBuild.PatchVersion())
						{
							// Patch
							UpdateAvailable = true;
						}
						if (CurrentMinor < LatestBuild.MinorVersion())
						{
							// Minor
							UpdateAvailable = true;
						}
					}
					// Major
					if (CurrentMajor < LatestBuild.MajorVersion())
					{
						UpdateAvailable = true;
					}
				}

				if (UpdateAvailable)
				{
					UpdateLink = LatestBuild.download;
				}
			}
		}
	}

	// Use this for initialization
	void Start()
	{
		if (SkipCheck)
		{
			// Disabling skips the fetch, so LatestBuild stays null.
			this.enabled = false;
		}
		else
		{
			StartCoroutine(FetchVersion());
		}
	}
}
