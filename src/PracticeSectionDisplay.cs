/// <summary>
/// Shows the name of the current practice section on a text label, following the game manager's
/// song time. A load call enables the component and copies each section's start time into a cached
/// array. FixedUpdate then moves to the next section once song time reaches its start and runs a
/// one-second change: it fades the old name out, swaps in the new name, then fades it in.
/// ShowNextSectionSolid jumps straight to the section covering the current time at full opacity,
/// with no fade.
/// </summary>
public class PracticeSectionDisplay : UnityEngine.MonoBehaviour
{
	[UnityEngine.HideInInspector]
	public System.Collections.Generic.List<Section> sections;

	/// <summary>
	/// Start times kept in step with sections; the array is allocated once, sized to the chart's
	/// section count, and reused by later loads.
	/// </summary>
	private float[] sectionTimes;

	[UnityEngine.SerializeField]
	private TMPro.TextMeshProUGUI sectionDisplay;

	[UnityEngine.SerializeField]
	private GameManager gameManager;

	private int currSectionIndex;

	/// <summary>
	/// Cleared at each section change so the text is swapped only at the midpoint of the fade.
	/// </summary>
	private bool setLabel;

	/// <summary>
	/// Once set, FixedUpdate does nothing until the next section boundary clears it.
	/// </summary>
	private bool hasUpdated;

	private const float startMessageLength = 1f;

	private float messageFadeTime;

	public void ShowNextSectionSolid()
	{
		if (this.sections == null || this.sections.Count == 0)
		{
			return;
		}
		this.currSectionIndex = 0;
		// Stops at the last section or at the first one whose successor starts after song time,
		// e.g. starts 0, 10, 20 at song time 15 give index 1.
		while (this.currSectionIndex < this.sections.Count)
		{
			if (this.currSectionIndex + 1 == this.sections.Count || this.sectionTimes[this.currSectionIndex + 1] > this.gameManager.songTime)
			{
				break;
			}
			this.currSectionIndex++;
		}
		this.sectionDisplay.text = this.sections[this.currSectionIndex].EventName;
		this.sectionDisplay.alpha = 1f;
		// Marking the change finished keeps FixedUpdate from replaying a fade for this section.
		this.hasUpdated = true;
		this.setLabel = true;
	}

	public void LoadSectionsEnabled(System.Collections.Generic.List<Section> newSectionPaths)
	{
		if (this.sectionTimes == null)
		{
			this.sectionTimes = new float[gameManager.Chart.Sections.Count];
		}
		// Turning the component on starts FixedUpdate, which Awake left off.
		base.enabled = true;
		this.sections = newSectionPaths;
		this.currSectionIndex = 0;
		this.setLabel = this.hasUpdated = false;
		for (int i = 0; i < this.sections.Count; i++)
		{
			this.sectionTimes[i] = this.sections[i].Start;
		}
	}

	public void LoadSectionsFromStart(System.Collections.Generic.List<Section> newSectionPaths)
	{
		if (this.sectionTimes == null)
		{
			this.sectionTimes = new float[gameManager.Chart.Sections.Count];
		}
		base.enabled = true;
		this.sections = newSectionPaths;
		this.currSectionIndex = 0;
		this.setLabel = this.hasUpdated = false;
		for (int i = 0; i < this.sections.Count; i++)
		{
			this.sectionTimes[i] = this.sections[i].Start;
		}
	}

	private void Awake()
	{
		if (GlobalVariables.Instance == null || !GlobalVariables.Instance.ShowImageBackgrounds)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		this.sectionDisplay.text = "";
		this.messageFadeTime = 0.5f;
		// Stays off until a load call enables it.
		base.enabled = false;
	}

	private void FixedUpdate()
	{
		// Moves forward at most one section per tick.
		if (this.currSectionIndex + 1 < this.sections.Count && this.gameManager.songTime >= this.sectionTimes[this.currSectionIndex + 1])
		{
			this.currSectionIndex++;
			this.setLabel = false;
			this.hasUpdated = false;
		}
		if (this.hasUpdated)
		{
			return;
		}
		float elapsed = (float)(this.gameManager.songTime - this.sectionTimes[this.currSectionIndex]);
		if (elapsed < 1f || !this.setLabel)
		{
			// First half: fade the old label out, e.g. at elapsed 0.25 with fade 0.5 alpha is 0.5.
			if (elapsed < this.messageFadeTime)
			{
				this.sectionDisplay.alpha = 1f - elapsed / this.messageFadeTime;
				return;
			}
			if (!this.setLabel)
			{
				this.sectionDisplay.text = this.sections[this.currSectionIndex].EventName;
				this.setLabel = true;
			}
			// Second half: fade in, e.g. elapsed 0.75 gives alpha 0.5; past 1 the else branch pins
			// alpha at 1.
			this.sectionDisplay.alpha = (elapsed - this.messageFadeTime) / this.messageFadeTime;
		}
		else
		{
			this.sectionDisplay.alpha = 1f;
			this.hasUpdated = true;
		}
	}
}
