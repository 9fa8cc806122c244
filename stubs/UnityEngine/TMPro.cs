// Stand-in for TextMesh Pro (namespace TMPro): text components that keep their text, colour, alpha and font size,
// and measure text by a plain estimate (0.5 x font size per character wide, 1.2 x font size per line high, rich
// text tags left out); an input field with its validator and submit event. Nothing is drawn. Not the package;
// written from the game's calls.
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public abstract class TMP_Text : MaskableGraphic
	{
		static readonly Regex tags = new Regex("<[^<>]*>");

		protected string m_text = "";

		public float fontSize = 36f;

		public virtual string text
		{
			get { return m_text; }
			set
			{
				value = value ?? "";
				if (m_text != value)
				{
					m_text = value;
					SetVerticesDirty();
				}
			}
		}

		/// <summary>The colour's alpha, kept in the colour.</summary>
		public float alpha
		{
			get { return color.a; }
			set
			{
				Color c = color;
				c.a = value;
				color = c;
			}
		}

		string Shown(bool onlyVisible)
		{
			string s = tags.Replace(m_text ?? "", "");
			return onlyVisible ? string.Join("\n", s.Split('\n').Select(l => l.TrimEnd())) : s;
		}

		Vector2 Measure(string s)
		{
			string[] lines = s.Split('\n');
			return new Vector2(lines.Max(l => l.Length) * 0.5f * fontSize, s.Length == 0 ? 0f : lines.Length * 1.2f * fontSize);
		}

		public float preferredHeight => Measure(Shown(false)).y;

		public Vector2 GetPreferredValues()
		{
			return Measure(Shown(false));
		}

		public Vector2 GetRenderedValues(bool onlyVisibleCharacters)
		{
			return Measure(Shown(onlyVisibleCharacters));
		}

		public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
		{
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	/// <summary>Decides, character by character, what typing into an input field does.</summary>
	public abstract class TMP_InputValidator : UnityEngine.Object
	{
		public abstract char Validate(ref string text, ref int pos, char ch);
	}

	public class TMP_InputField : Selectable
	{
		public class SubmitEvent : UnityEngine.Events.UnityEvent<string>
		{
		}

		string m_Text = "";

		bool focused;

		public TMP_InputValidator inputValidator;

		public SubmitEvent onSubmit = new SubmitEvent();

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		public void ActivateInputField()
		{
			focused = true;
		}

		public void DeactivateInputField(bool clearSelection = false)
		{
			focused = false;
		}

		/// <summary>Control: types characters into the field as a keyboard would, through the validator.</summary>
		public void Type(string characters)
		{
			if (!interactable)
			{
				return;
			}
			foreach (char ch in characters)
			{
				if (inputValidator != null)
				{
					string t = m_Text;
					int pos = t.Length;
					inputValidator.Validate(ref t, ref pos, ch);
					m_Text = t;
				}
				else
				{
					m_Text += ch;
				}
			}
		}

		/// <summary>A focused field takes the keys typed this frame; Enter submits its text.</summary>
		void Update()
		{
			if (!focused)
			{
				return;
			}
			Type(Input.inputString);
			if (Input.GetKeyDown(KeyCode.Return))
			{
				Submit();
			}
		}

		/// <summary>Control: presses Enter in the field, raising onSubmit with its text.</summary>
		public void Submit()
		{
			onSubmit.Invoke(m_Text);
		}
	}
}
