/*
 * Registers two cheats with the shared CheatManager while this component is enabled, and erases
 * them and switches the manager off when it is disabled. One cheat brings back the menu panel and
 * resets the three images; the other loads the "Pongers" scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NoteBomber : MonoBehaviour
{
	public GameObject SecondaryPanel;
	public GameObject MenuPanel;
	public Sprite PlainSprite;
	public Sprite AltSprite;
	public Image FirstImage;
	public Image SecondImage;
	public Image ThirdImage;
	/// <summary>
	/// -1 means "not registered". RegisterCheats only adds a cheat whose id is -1, so the calls
	/// from both Start and OnEnable register each cheat once.
	/// </summary>
	private int noteBomberCheatId = -1;
	private int aprilFoolsCheatId = -1;
	private void OnDisable()
	{
		// Only the NoteBomber id is checked, but both ids go back to -1 so the next OnEnable
		// registers them again.
		if ((bool)CheatManager.Instance && noteBomberCheatId != -1)
		{
			CheatManager.Instance.enabled = false;
			CheatManager.Instance.EraseCheat(noteBomberCheatId);
			CheatManager.Instance.EraseCheat(aprilFoolsCheatId);
			noteBomberCheatId = -1;
			aprilFoolsCheatId = -1;
		}
	}
	private void Start()
	{
		RegisterCheats();
	}
	private void OnEnable()
	{
		// Turns the manager back on after OnDisable switched it off.
		CheatManager.Instance.enabled = true;
		RegisterCheats();
	}
	private void LoadPongers()
	{
		SceneManager.LoadScene("Pongers");
	}
	private void RegisterCheats()
	{
		if (CheatManager.Instance != null)
		{
			if (noteBomberCheatId == -1)
			{
				noteBomberCheatId = CheatManager.Instance.AddCheat("NoteBomber", new int[8] { 4, 3, 4, 2, 4, 3, 4, 2 }, OnNoteBomberCheat, null, true);
			}
			if (aprilFoolsCheatId == -1)
			{
				aprilFoolsCheatId = CheatManager.Instance.AddCheat("AprilFools", new int[5] { 2, 4, 4, 4, 4 }, OnAprilFoolsCheat, null, true);
			}
		}
	}
	private void OnNoteBomberCheat(int cheatId)
	{
		RestoreMenu();
	}
	private void OnAprilFoolsCheat(int cheatId)
	{
		LoadPongers();
	}
	private void RestoreMenu()
	{
		MenuPanel.SetActive(value: true);
		BaseMenu.ʶʷʽʾʻʾˀˁʷʴˀ = true;
		// The chained assignment gives all three images PlainSprite.
		FirstImage.sprite = SecondImage.sprite = ThirdImage.sprite = PlainSprite;
		FirstImage.GetComponent<RotateScript>().ʹʿʽʶʸʴˀʼʽʲʷ = 0f;
		SecondImage.GetComponent<RotateScript>().ʹʿʽʶʸʴˀʼʽʲʷ = 0f;
		ThirdImage.GetComponent<RotateScript>().ʹʿʽʶʸʴˀʼʽʲʷ = 0f;
		FirstImage.GetComponent<RotateScript>().ʾʳʻʿʼˁʼˁʲʿˀ = true;
		SecondImage.GetComponent<RotateScript>().ʾʳʻʿʼˁʼˁʲʿˀ = true;
		ThirdImage.GetComponent<RotateScript>().ʾʳʻʿʼˁʼˁʲʿˀ = true;
		GlobalVariables.Instance.ShowAudioStatus = true;
	}
}
