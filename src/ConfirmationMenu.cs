/*
 * Shows a translated prompt with one or two options and routes each BaseMenu input hook to a
 * confirm or cancel delegate. ShowWithConfirmOnly must run first: it stores both delegates and
 * builds the option strings. A null delegate is replaced by one on OnDefaultPressed, which serves
 * as a "no callback" marker. The Closed hooks choose a delegate by selectedResult, and close only
 * if that delegate left the title unchanged.
 */
using TMPro;
using UnityEngine;

public class ConfirmationMenu : BaseMenu
{
	public override void OnConfirmPressed()
	{
		// A new delegate on OnDefaultPressed for this instance compares equal to the stored
		// marker, so this check skips a missing callback.
		if (this.ConfirmCallback != new ConfirmationMenu.Callback(this.OnDefaultPressed))
		{
			this.ConfirmCallback.Invoke();
		}
		this.CloseMenu(true, true);
	}

	public override void OnCancelPressed()
	{
		if (this.CancelCallback != new ConfirmationMenu.Callback(this.OnDefaultPressed))
		{
			this.CancelCallback.Invoke();
		}
		this.CloseMenu(false, true);
	}

	public virtual void ShowWithConfirmOnly(string title, string option1, string option2, ConfirmationMenu.Callback confirmCallback, ConfirmationMenu.Callback cancelCallback, string body = null)
	{
		this.ResetMenu();
		// Only the title and options go through the translator; the body is shown as given, and a
		// null body skips setting it.
		this.messageTitleText.text = LocalizationManager.Translator.GetLanguageText(title);
		if (body != null)
		{
			this.messageBodyText.text = body;
		}
		// One entry when option2 is null, two otherwise; for example ("Yes", null) yields a
		// single-item menu.
		this.menuStrings = new string[(option2 == null) ? 1 : 2];
		this.menuStrings[0] = LocalizationManager.Translator.GetLanguageText(option1);
		if (option2 != null)
		{
			this.menuStrings[1] = LocalizationManager.Translator.GetLanguageText(option2);
		}
		// Null callbacks become the marker, so later direct calls never invoke null.
		if (cancelCallback == null)
		{
			this.CancelCallback = new ConfirmationMenu.Callback(this.OnDefaultPressed);
		}
		else
		{
			this.CancelCallback = cancelCallback;
		}
		if (confirmCallback == null)
		{
			this.ConfirmCallback = new ConfirmationMenu.Callback(this.OnDefaultPressed);
		}
		else
		{
			this.ConfirmCallback = confirmCallback;
		}
		// Strings and callbacks must be set before items are built; the canvas is forced to update
		// after activation so the layout uses the new text at once.
		this.CreateMenuItems();
		this.UpdateSelection();
		base.gameObject.SetActive(true);
		Canvas.ForceUpdateCanvases();
	}

	public override void OnConfirmClosed()
	{
		// If the callback changes the title, for example by showing another prompt through this
		// menu, closing is skipped.
		string shownTitle = this.messageTitleText.text;
		// Index 0 is the first option and 1 the second; any other value runs no callback.
		if (this.selectedResult == 0)
		{
			this.ConfirmCallback();
		}
		else if (this.selectedResult == 1)
		{
			this.CancelCallback();
		}
		if (shownTitle == this.messageTitleText.text)
		{
			this.ExitMenu(true, true);
		}
	}

	public override void OnCancelKeepOpen()
	{
		if (this.CancelCallback != new ConfirmationMenu.Callback(this.OnDefaultPressed))
		{
			this.CancelCallback.Invoke();
		}
		this.CloseMenu(false, false);
	}

	public override void OnConfirmKeepOpen()
	{
		if (this.ConfirmCallback != new ConfirmationMenu.Callback(this.OnDefaultPressed))
		{
			this.ConfirmCallback.Invoke();
		}
		this.ExitMenu(true, false);
	}

	public override void OnDefaultPressed()
	{
		// Skipping the marker here matters: invoking it would call this method again without end.
		if (this.CancelCallback != new ConfirmationMenu.Callback(this.OnDefaultPressed))
		{
			this.CancelCallback.Invoke();
		}
		this.CloseMenu(true, false);
	}

	public override void OnDefaultClosed()
	{
		string shownTitle = this.messageTitleText.text;
		if (this.selectedResult == 0)
		{
			this.ConfirmCallback();
		}
		else if (this.selectedResult == 1)
		{
			this.CancelCallback();
		}
		if (shownTitle == this.messageTitleText.text)
		{
			this.CloseMenu(true, false);
		}
	}

	public override void OnSecondaryCancel()
	{
		if (this.CancelCallback != new ConfirmationMenu.Callback(this.OnDefaultPressed))
		{
			this.CancelCallback.Invoke();
		}
		this.ExitMenu(false, true);
	}

	public override void OnSecondaryConfirm()
	{
		if (this.ConfirmCallback != new ConfirmationMenu.Callback(this.OnDefaultPressed))
		{
			this.ConfirmCallback.Invoke();
		}
		this.ExitMenu(true, true);
	}

	public override void OnSecondaryConfirmClosed()
	{
		if (this.ConfirmCallback != new ConfirmationMenu.Callback(this.OnDefaultPressed))
		{
			this.ConfirmCallback.Invoke();
		}
		this.ExitMenu(true, true);
	}

	public override void OnPrimaryConfirm()
	{
		if (this.ConfirmCallback != new ConfirmationMenu.Callback(this.OnDefaultPressed))
		{
			this.ConfirmCallback.Invoke();
		}
		this.CloseMenu(true, true);
	}

	public override void OnPrimaryClosed()
	{
		string shownTitle = this.messageTitleText.text;
		if (this.selectedResult == 0)
		{
			this.ConfirmCallback();
		}
		else if (this.selectedResult == 1)
		{
			this.CancelCallback();
		}
		if (shownTitle == this.messageTitleText.text)
		{
			this.ExitMenu(true, false);
		}
	}

	/// <summary>
	/// Set by ShowWithConfirmOnly; each holds the OnDefaultPressed marker when the caller passed
	/// null.
	/// </summary>
	protected ConfirmationMenu.Callback ConfirmCallback;

	protected ConfirmationMenu.Callback CancelCallback;

	[SerializeField]
	private TextMeshProUGUI messageTitleText;

	[SerializeField]
	private TextMeshProUGUI messageBodyText;

	public delegate void Callback();
}
