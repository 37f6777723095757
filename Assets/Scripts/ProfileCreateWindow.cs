/*
 * Runs the name-entry dialog for a new profile in the "profiles/createNew" mode. Each DrawGUI pass
 * first calls OnEnter, which resets the dialog and opens a touch keyboard once per activation.
 * Typed text is sanitized live, and Return, the keyboard's done state or CommitName each set a
 * one-frame accept flag. An accepted non-blank name creates and selects a profile, closes the
 * keyboard and resets the state stack to "main". Cancel exits the same way without creating a
 * profile, and a rejected name or a failed creation shows a localized retry message.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class ProfileCreateWindow : SystemGUIModule
{
	[Localizable]
	public const string kEnterNameKey = "What is your Name?";

	[Localizable]
	public const string kNameFailedKey = "Please choose a different name.";

	[Localizable]
	public const string kOkKey = "Ok";

	[Localizable]
	public const string kCancelKey = "Cancel";
	
	[SerializeField]
	protected float m_newProfileWidth;

	[SerializeField]
	protected int m_maxNameLength;
	
	protected bool m_active;
	
	protected string m_typedName = string.Empty;

	protected bool m_acceptName;

	protected bool m_invalidNotification;

	/// <summary>
	/// Set once a profile is created or the dialog is cancelled, to block further creation and stop
	/// the keyboard from being reactivated; OnEnter clears it.
	/// </summary>
	protected bool m_disallowProfileCreation;

	/// <summary>
	/// Set when creation leaves exactly one profile; while it is set, Cancel is not drawn.
	/// </summary>
	protected bool m_justCreatedFirstProfile;

	protected TouchScreenKeyboard m_keyboard;

	public override string[] ActiveModes
	{
		get
		{
			return new string[] { "profiles/createNew" };
		}
	}
	
	public override void DrawGUI()
	{
		OnEnter();
		
		SystemGUI.StartFlexibleCenteredBox(m_newProfileWidth);
		
		// use keyboard return to submit name.
		if (Event.current.type == EventType.KeyDown)
		{
			if (Event.current.keyCode == KeyCode.Return || (int)Event.current.keyCode == 271)
			{
				Event.current.Use();
				
				m_acceptName = true;
			}
		}

		// Handle the loss of focus to the keyboard as an equivalent to "Return"
		if (m_keyboard != null)
			m_acceptName |= m_keyboard.done;

		GUILayout.Label(LocalText.Get(kEnterNameKey));

		if (m_keyboard != null)
		{
			// The sanitized text is written back so that the keyboard shows the same filtered name
			// as the label.
			m_typedName = LiveSanitize(m_keyboard.text);
			m_keyboard.text = m_typedName;
		}

		GUILayout.Label(m_typedName, GUI.skin.textField, GUILayout.Height(50));
		
		if (m_invalidNotification)
			GUILayout.Label(LocalText.Get(kNameFailedKey));
		
		if (m_acceptName && !m_disallowProfileCreation)
		{
			m_typedName.Trim();

			if (Validate(m_typedName))
			{
				var newProfile = ProfileManager.CreateProfile(m_typedName);
				
				if (newProfile == null)
				{
					// Profile limit is hit.
					NotifyInvalid();
				}
				else
				{
					if (ProfileManager.Profiles.Length == 1)
						m_justCreatedFirstProfile = true;

					ProfileManager.CurrentProfile = newProfile;
					m_invalidNotification = false;
					m_disallowProfileCreation = true;
					m_typedName = string.Empty;
					
					if (m_keyboard != null)
					{
						m_keyboard.active = false;
						m_keyboard = null;
					}

					CursorController.ResetCursor();
					CursorController.Visible = true;
					Exit();
				}
			}
			else
			{
				NotifyInvalid();
			}
		}
		
		// Cancel is offered only when some profile already exists, so the dialog cannot be left
		// with none.
		if (ProfileManager.Profiles.Length > 0 && !m_justCreatedFirstProfile && GUILayout.Button(LocalText.Get(kCancelKey)))
		{
			m_disallowProfileCreation = true;
			if (m_keyboard != null)
			{
				m_keyboard.active = false;
				m_keyboard = null;
			}
			Exit();
		}
		
		if (m_keyboard != null && !m_disallowProfileCreation && !m_keyboard.active)
			m_keyboard.active = true;

		GUILayout.Space(10);
		GUILayout.EndVertical();
		GUILayout.Space(300);
		GUILayout.FlexibleSpace();
		GUILayout.EndArea();
		
		// Accept name is true for only one frame.
		m_acceptName = false;
	}

	public void CommitName(string name)
	{
		m_typedName = name;
		
		m_acceptName = true;
	}

	protected void Awake()
	{
	}

	/// <summary>
	/// Length is cut before filtering, so the result can end up shorter than the limit; e.g. with
	/// m_maxNameLength 20, "Jo_hn 99!" becomes "John99".
	/// </summary>
	protected string LiveSanitize(string s)
	{
		// Limit length to max name length.
		s = s.Substring(0, Mathf.Min(s.Length, m_maxNameLength));

		// A single space becomes empty.
		if (s == " ")
			s = string.Empty;

		// Only accept letters and digits.
		s = Regex.Replace(s, @"[^a-zA-Z0-9]", string.Empty);

		// Limit the length to a maximum of 11 characters.
		if (s.Length > 11)
			s = s.Substring(0, 11);

		return s;
	}

	/// <summary>
	/// Rejects names that are empty or contain only whitespace.
	/// </summary>
	protected bool Validate(string s)
	{
		return !Regex.IsMatch(s, @"^\s*$");
	}
	
	protected void NotifyInvalid()
	{
		m_invalidNotification = true;
		m_acceptName = false;
	}
	
	protected void OnEnter()
	{
		if (!m_active)
		{
			m_typedName = string.Empty;
			if (GUI.enabled)
			{
				if (m_keyboard == null)
					m_keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default, false);
				m_disallowProfileCreation = false;
				m_invalidNotification = false;
				m_active = true;
				m_justCreatedFirstProfile = false;
			}
		}
	}
	
	/// <summary>
	/// The m_active guard resets the stack only once per activation; clearing it makes the next
	/// OnEnter reset the dialog and reopen the keyboard.
	/// </summary>
	protected void Exit()
	{
		if (m_active)
		{
			m_active = false;
			SystemGUI.SetStateStack("main");
		}
	}
}
