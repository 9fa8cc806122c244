using UnityEngine.SceneManagement;

/// <summary>
/// The Credits scene's input: a confirm or back press returns to the Main Menu.
/// </summary>
public class CreditsMenu : BaseMenu
{
	public override void OnConfirm()
	{
		SceneManager.LoadScene("Main Menu");
	}

	public override void OnBack()
	{
		SceneManager.LoadScene("Main Menu");
	}
}
