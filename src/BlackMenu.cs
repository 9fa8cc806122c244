/*
 * Keeps a RawImage showing the menu background picked by the shared MenuBackground setting in
 * GlobalVariables. Start draws it once with force set, and FixedUpdate then re-checks each physics
 * step, so a change made elsewhere is applied within one step. The four Apply methods have the
 * same body: reset the material and colour, choose the texture for the current value, then record
 * that value in lastBackground so unchanged steps do no work. The static IsSetting helpers only
 * read the shared setting and do not touch the image.
 */
using StrikeCore;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The attribute makes sure a RawImage is present, so the GetComponent call in Start finds one.
/// </summary>
[RequireComponent(typeof(RawImage))]
public class BlackMenu : MonoBehaviour
{
	/// <summary>
	/// Set only in Start, so the Apply methods need Start to have run first or they will hit a null
	/// reference.
	/// </summary>
	private RawImage rawImage;

	/// <summary>
	/// Holds the setting value last drawn. It starts at 0, so Start passes force to draw even when
	/// the setting is already 0.
	/// </summary>
	private int lastBackground;

	/// <summary>
	/// Put back on the image before every switch. Only case 0 replaces it with specialMaterial.
	/// </summary>
	public Material defaultMaterial;

	public Material specialMaterial;

	/// <summary>
	/// SettingTexture0 to SettingTexture13 match setting values 0 to 13 one to one, as chosen in
	/// the switch.
	/// </summary>
	public Texture2D SettingTexture0;

	public Texture2D SettingTexture1;

	public Texture2D SettingTexture2;

	public Texture2D SettingTexture3;

	public Texture2D SettingTexture4;

	public Texture2D SettingTexture5;

	public Texture2D SettingTexture6;

	public Texture2D SettingTexture7;

	public Texture2D SettingTexture8;

	public Texture2D SettingTexture9;

	public Texture2D SettingTexture10;

	public Texture2D SettingTexture11;

	public Texture2D SettingTexture12;

	public Texture2D SettingTexture13;

	private void Start()
	{
		this.rawImage = base.GetComponent<RawImage>();
		// Forcing here draws the first frame without relying on lastBackground differing from the
		// setting.
		this.ApplyPageTextureNow(true);
	}

	/// <summary>
	/// Polls with force false, so the image is rebuilt only on steps where the setting has changed.
	/// </summary>
	private void FixedUpdate()
	{
		this.ApplyPageTextureNow(false);
	}

	/// <summary>
	/// These helpers compare the current setting with one fixed value each. The Apply switches
	/// handle only 0 to 14, so values such as 40 or -50 hit no case there.
	/// </summary>
	public static bool IsSetting40()
	{
		return GlobalVariables.Instance.MenuBackground.CurrentValue == 40;
	}

	public static bool IsSettingNeg50()
	{
		return GlobalVariables.Instance.MenuBackground.CurrentValue == -50;
	}

	public static bool IsSetting98()
	{
		return GlobalVariables.Instance.MenuBackground.CurrentValue == 98;
	}

	public static bool IsSettingNeg112()
	{
		return GlobalVariables.Instance.MenuBackground.CurrentValue == -112;
	}

	/// <summary>
	/// True in the one case (14) where the switch clears the texture and paints the image black.
	/// </summary>
	public static bool IsSetting14()
	{
		return GlobalVariables.Instance.MenuBackground.CurrentValue == 14;
	}

	/// <summary>
	/// Same body as ApplyPageTextureNow. The force argument skips the change check.
	/// </summary>
	public void ApplyPageTextureForce(bool force)
	{
		if (force || this.lastBackground != GlobalVariables.Instance.MenuBackground.CurrentValue)
		{
			// Resetting first means each case sets only what differs. Without it, a move from 14
			// to 5 would keep the black colour, and a move from 0 would keep specialMaterial.
			this.rawImage.material = this.defaultMaterial;
			this.rawImage.color = Color.white;
			// A value outside 0 to 14 matches no case. The image then keeps its previous texture
			// with the default material and white colour, and lastBackground still records the new
			// value.
			switch (GlobalVariables.Instance.MenuBackground.CurrentValue)
			{
			case 0:
				this.rawImage.material = this.specialMaterial;
				this.rawImage.texture = this.SettingTexture0;
				break;
			case 1:
				this.rawImage.texture = this.SettingTexture1;
				break;
			case 2:
				this.rawImage.texture = this.SettingTexture2;
				break;
			case 3:
				this.rawImage.texture = this.SettingTexture3;
				break;
			case 4:
				this.rawImage.texture = this.SettingTexture4;
				break;
			case 5:
				this.rawImage.texture = this.SettingTexture5;
				break;
			case 6:
				this.rawImage.texture = this.SettingTexture6;
				break;
			case 7:
				this.rawImage.texture = this.SettingTexture7;
				break;
			case 8:
				this.rawImage.texture = this.SettingTexture8;
				break;
			case 9:
				this.rawImage.texture = this.SettingTexture9;
				break;
			case 10:
				this.rawImage.texture = this.SettingTexture10;
				break;
			case 11:
				this.rawImage.texture = this.SettingTexture11;
				break;
			case 12:
				this.rawImage.texture = this.SettingTexture12;
				break;
			case 13:
				this.rawImage.texture = this.SettingTexture13;
				break;
			// No texture, and colour set to black, so the RawImage draws as solid black.
			case 14:
				this.rawImage.texture = null;
				this.rawImage.color = Color.black;
				break;
			}
			this.rawImage.GraphicUpdateComplete();
			// Rereads the setting rather than caching it. If the value changed during this call,
			// the recorded value can differ from what was drawn.
			this.lastBackground = GlobalVariables.Instance.MenuBackground.CurrentValue;
		}
	}

	/// <summary>
	/// Same body as ApplyPageTextureNow.
	/// </summary>
	public void ApplyPageTexture(bool force)
	{
		if (force || this.lastBackground != GlobalVariables.Instance.MenuBackground.CurrentValue)
		{
			this.rawImage.material = this.defaultMaterial;
			this.rawImage.color = Color.white;
			switch (GlobalVariables.Instance.MenuBackground.CurrentValue)
			{
			case 0:
				this.rawImage.material = this.specialMaterial;
				this.rawImage.texture = this.SettingTexture0;
				break;
			case 1:
				this.rawImage.texture = this.SettingTexture1;
				break;
			case 2:
				this.rawImage.texture = this.SettingTexture2;
				break;
			case 3:
				this.rawImage.texture = this.SettingTexture3;
				break;
			case 4:
				this.rawImage.texture = this.SettingTexture4;
				break;
			case 5:
				this.rawImage.texture = this.SettingTexture5;
				break;
			case 6:
				this.rawImage.texture = this.SettingTexture6;
				break;
			case 7:
				this.rawImage.texture = this.SettingTexture7;
				break;
			case 8:
				this.rawImage.texture = this.SettingTexture8;
				break;
			case 9:
				this.rawImage.texture = this.SettingTexture9;
				break;
			case 10:
				this.rawImage.texture = this.SettingTexture10;
				break;
			case 11:
				this.rawImage.texture = this.SettingTexture11;
				break;
			case 12:
				this.rawImage.texture = this.SettingTexture12;
				break;
			case 13:
				this.rawImage.texture = this.SettingTexture13;
				break;
			case 14:
				this.rawImage.texture = null;
				this.rawImage.color = Color.black;
				break;
			}
			// Called after every rebuild, whichever case ran or none.
			this.rawImage.GraphicUpdateComplete();
			this.lastBackground = GlobalVariables.Instance.MenuBackground.CurrentValue;
		}
	}

	/// <summary>
	/// Used by Start (forced) and FixedUpdate (unforced). Example: the setting moves from 3 to 14,
	/// so the check sees 3 ≠ 14, clears the texture, sets black, and stores 14. The next
	/// FixedUpdate sees 14 = 14 and does nothing.
	/// </summary>
	public void ApplyPageTextureNow(bool force)
	{
		if (force || this.lastBackground != GlobalVariables.Instance.MenuBackground.CurrentValue)
		{
			this.rawImage.material = this.defaultMaterial;
			this.rawImage.color = Color.white;
			switch (GlobalVariables.Instance.MenuBackground.CurrentValue)
			{
			case 0:
				this.rawImage.material = this.specialMaterial;
				this.rawImage.texture = this.SettingTexture0;
				break;
			case 1:
				this.rawImage.texture = this.SettingTexture1;
				break;
			case 2:
				this.rawImage.texture = this.SettingTexture2;
				break;
			case 3:
				this.rawImage.texture = this.SettingTexture3;
				break;
			case 4:
				this.rawImage.texture = this.SettingTexture4;
				break;
			case 5:
				this.rawImage.texture = this.SettingTexture5;
				break;
			case 6:
				this.rawImage.texture = this.SettingTexture6;
				break;
			case 7:
				this.rawImage.texture = this.SettingTexture7;
				break;
			case 8:
				this.rawImage.texture = this.SettingTexture8;
				break;
			case 9:
				this.rawImage.texture = this.SettingTexture9;
				break;
			case 10:
				this.rawImage.texture = this.SettingTexture10;
				break;
			case 11:
				this.rawImage.texture = this.SettingTexture11;
				break;
			case 12:
				this.rawImage.texture = this.SettingTexture12;
				break;
			case 13:
				this.rawImage.texture = this.SettingTexture13;
				break;
			case 14:
				this.rawImage.texture = null;
				this.rawImage.color = Color.black;
				break;
			}
			this.rawImage.GraphicUpdateComplete();
			this.lastBackground = GlobalVariables.Instance.MenuBackground.CurrentValue;
		}
	}

	/// <summary>
	/// Same body as ApplyPageTextureNow, so it can run any number of times, applying on each forced
	/// call or change.
	/// </summary>
	public void ApplyPageTextureOnce(bool force)
	{
		if (force || this.lastBackground != GlobalVariables.Instance.MenuBackground.CurrentValue)
		{
			this.rawImage.material = this.defaultMaterial;
			this.rawImage.color = Color.white;
			switch (GlobalVariables.Instance.MenuBackground.CurrentValue)
			{
			case 0:
				this.rawImage.material = this.specialMaterial;
				this.rawImage.texture = this.SettingTexture0;
				break;
			case 1:
				this.rawImage.texture = this.SettingTexture1;
				break;
			case 2:
				this.rawImage.texture = this.SettingTexture2;
				break;
			case 3:
				this.rawImage.texture = this.SettingTexture3;
				break;
			case 4:
				this.rawImage.texture = this.SettingTexture4;
				break;
			case 5:
				this.rawImage.texture = this.SettingTexture5;
				break;
			case 6:
				this.rawImage.texture = this.SettingTexture6;
				break;
			case 7:
				this.rawImage.texture = this.SettingTexture7;
				break;
			case 8:
				this.rawImage.texture = this.SettingTexture8;
				break;
			case 9:
				this.rawImage.texture = this.SettingTexture9;
				break;
			case 10:
				this.rawImage.texture = this.SettingTexture10;
				break;
			case 11:
				this.rawImage.texture = this.SettingTexture11;
				break;
			case 12:
				this.rawImage.texture = this.SettingTexture12;
				break;
			case 13:
				this.rawImage.texture = this.SettingTexture13;
				break;
			case 14:
				this.rawImage.texture = null;
				this.rawImage.color = Color.black;
				break;
			}
			this.rawImage.GraphicUpdateComplete();
			this.lastBackground = GlobalVariables.Instance.MenuBackground.CurrentValue;
		}
	}
}
