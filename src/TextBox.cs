/*
 * A one-line text entry shown in a UI Text, where the last character of the buffer acts as a
 * cursor slot. Typed keys fill the slot and open a new one, the arrow keys cycle the slot through
 * letters and digits, F1 enters the picked character, and backspace deletes. A coroutine blinks
 * the slot between '_' and the picked character. ResetContent or ClearContent builds the buffer,
 * so one of them must run before any edit.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Text;

public class TextBox : MonoBehaviour {
	void OnEnable() {
		// Resetting first gives BlinkCursor a non-empty buffer and a display to write to.
		ResetContent (null);
		blinkCoroutine = StartCoroutine(BlinkCursor());
	}

	[SerializeField]
	private string defaultString;

	[SerializeField]
	private int maxCharacterCount;
	
	[HideInInspector]
	public PlayerSlot SubmitHandler;

	private Text displayText;
	/// <summary>
	/// Character code held in the cursor slot; 95 is '_'.
	/// </summary>
	private int currentCharacter;
	private Coroutine blinkCoroutine;
	private StringBuilder content;
	/// <summary>
	/// Set by edits so that the next blink tick shows the slot steadily instead of toggling it.
	/// </summary>
	private bool characterChanged;

	IEnumerator BlinkCursor() {
		WaitForSeconds wait = new WaitForSeconds(0.4f);
		bool showCharacter = false;
		while(true) {
			// After an edit, one toggle is skipped, so the new character stays visible for a full
			// 0.4 s.
			if(characterChanged || content.Length > maxCharacterCount) {
				characterChanged = false;
				showCharacter = true;
			} else {
				showCharacter = !showCharacter;
				if(showCharacter) {
					content.Remove(content.Length - 1, 1);
					content.Append((char)currentCharacter);
				} else {
					content.Remove(content.Length - 1, 1);
					content.Append('_');
				}
				displayText.text = content.ToString();
			}

			yield return wait;
		}
	}

	public void ResetContent(PlayerSlot handler) {
		ResetCurrentCharacter ();
		if(content == null) content = new StringBuilder(maxCharacterCount);
		else content.Remove(0, content.Length);

		if(displayText == null) displayText = GetComponent<Text>();
		content.Remove(0, content.Length);
		content.Append((char)currentCharacter);
		displayText.text = content.ToString();

		SubmitHandler = handler;
	}

	private void DeleteCharacter() {
		// A full field cannot take the character picked in its cursor slot, so there backspace
		// only clears the pick.
		bool clearPickOnly = content.Length >= maxCharacterCount && currentCharacter != 95;
		ResetCurrentCharacter ();
		// Example with max 8: "AB_" loses "B_" and gets '_', giving "A_"; a lone "_" is replaced
		// by '_'.
		if(content.Length == 1 || clearPickOnly) content.Remove(content.Length - 1, 1);
		else content.Remove(content.Length - 2, 2); 
		content.Append((char)currentCharacter);
		displayText.text = content.ToString();
	}

	private void ResetCurrentCharacter() {
		currentCharacter = 95;
	}

	private void NextCharacter() {
		currentCharacter++;
		switch(currentCharacter) {
		// Up from '_' the cycle runs A–Z, a–z, 0–9, then wraps back to A.
		case 96: currentCharacter = 65; break;
		case 91: currentCharacter = 97; break;
		case 123: currentCharacter = 48; break;
		case 058: currentCharacter = 65; break;
		}

		content.Remove(content.Length - 1, 1);
		content.Append((char)currentCharacter);
		displayText.text = content.ToString();
		characterChanged = true;
	}

	private void Update() {
		if(Input.GetKeyDown(KeyCode.UpArrow)) PreviousCharacter();
		if(Input.GetKeyDown(KeyCode.DownArrow)) NextCharacter();
		if(Input.GetKeyDown(KeyCode.F1)) AddCharacter((char)currentCharacter);
		// Holds the characters typed this frame; '\b' is backspace.
		string input = Input.inputString;
		for(int index = 0; index < input.Length; index++) {
			char character = input[index];
			if(character == '\b')  DeleteCharacter();
			else AddCharacter(character);
		}
	}

	private void PreviousCharacter() {
		currentCharacter--;
		switch(currentCharacter) {
		// Reverses NextCharacter's order; from '_' it starts at '9'.
		case 094: currentCharacter = 057; break;
		case 096: currentCharacter = 090; break;
		case 064: currentCharacter = 057; break;
		case 047: currentCharacter = 122; break;
		}

		content.Remove(content.Length - 1, 1);
		content.Append((char)currentCharacter);
		displayText.text = content.ToString();
		characterChanged = true;
	}

	private void AddCharacter (char character) {
		if(content.Length >= maxCharacterCount) return;
		ResetCurrentCharacter();
		characterChanged = true;
		// The cursor slot takes the character, whether it shows '_' or a character picked with
		// the arrows.
		if(content.Length > 0) {
			content.Remove(content.Length - 1, 1);
			content.Append(character);
		}
		// Example with max 3: "AB_" plus 'C' gives "ABC" and no new slot.
		if(content.Length < maxCharacterCount) content.Append((char)currentCharacter);
		displayText.text = content.ToString();
	}

	public void ClearContent(PlayerSlot handler) {
		// Same steps as ResetContent.
		ResetCurrentCharacter ();
		if(content == null) content = new StringBuilder(maxCharacterCount);
		else content.Remove(0, content.Length);

		if(displayText == null) displayText = GetComponent<Text>();
		content.Remove(0, content.Length);
		content.Append((char)currentCharacter);
		displayText.text = content.ToString();

		SubmitHandler = handler;
	}
}
