/*
 * Keeps a stack of cursor states, each a pair of hard and soft cursor names, with the top at index
 * 0. The push methods snapshot the names currently in use, override one or both, and apply the
 * result. PopCursor applies the state beneath but never removes the last one, which Start pushes
 * from the first hard cursor. Soft cursors are drawn as textures at the mouse in OnGUI, while hard
 * ones are only looked up and stored. Every static method goes through the instance saved in
 * Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class CursorController : MonoBehaviour 
{
	private static CursorController s_instance;

	public static bool Visible 
	{
		get { return s_instance.m_visible = false; }
		set { s_instance.m_visible = false; s_instance.m_softCursorsEnabled = false; s_instance.m_hardCursorsEnabled = false; }
	}

	public static void PushCursor(string cursor)
	{
		PushCursor(cursor, cursor);
	}

	/// <summary>
	/// The pushed state is applied at once, so a name with no matching cursor logs a warning as
	/// soon as it is pushed.
	/// </summary>
	public static void PushCursor(string hCursor, string sCursor)
	{
		CursorState cursorState = GetCursorState();
		cursorState.m_hardName = hCursor;
		cursorState.m_softName = sCursor;
		s_instance.m_cursorStates.Insert(0, cursorState);
		SetCursorState(s_instance.m_cursorStates[0]);
	}

	/// <summary>
	/// Keeps the hard cursor currently in use and changes only the soft one.
	/// </summary>
	public static void PushSoftCursor(string sCursor)
	{
		CursorState cursorState = GetCursorState();
		cursorState.m_softName = sCursor;
		s_instance.m_cursorStates.Insert(0, cursorState);
		SetCursorState(s_instance.m_cursorStates[0]);
	}

	public static void PushHardCursor(string hCursor)
	{
		CursorState cursorState = GetCursorState();
		cursorState.m_hardName = hCursor;
		s_instance.m_cursorStates.Insert(0, cursorState);
		SetCursorState(s_instance.m_cursorStates[0]);
	}

	public static void PopCursor()
	{
		// With only one state left the call does nothing, so the bottom state survives extra pops.
		if (s_instance.m_cursorStates.Count > 1)
		{
			s_instance.m_cursorStates.RemoveAt(0);
			SetCursorState(s_instance.m_cursorStates[0]);
		}
	}

	private Rect m_rect;

	private SoftCursor m_currentSoftCursor;
	private HardCursor m_currentHardCursor;
	private List<CursorState> m_cursorStates = new List<CursorState>();

	public SoftCursor[] m_softCursors;
	public HardCursor[] m_hardCursors;
	private bool m_softCursorsEnabled = true;
	private bool m_visible = true;

	/// <summary>
	/// Stored in DifficultyManager.s_customCursor, so this property and that static field always
	/// hold the same value.
	/// </summary>
	private bool m_hardCursorsEnabled
	{
		get { return DifficultyManager.s_customCursor; }
		set { DifficultyManager.s_customCursor = value; }
	}

	/// <summary>
	/// A null or empty name turns soft drawing off but keeps the current cursor, so ResetSoftCursor
	/// can turn it back on. A name not found in m_softCursors also turns drawing off. The first
	/// match sets the draw size from its dimensions.
	/// </summary>
	private static void SetSoftCursor(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			s_instance.m_softCursorsEnabled = false;
			return;
		}

		s_instance.m_softCursorsEnabled = true;

		if(s_instance.m_currentSoftCursor != null && s_instance.m_currentSoftCursor.m_name == name)
		{
			return;
		}

		foreach(SoftCursor soft in s_instance.m_softCursors)
		{
			if(soft.m_name == name)
			{
				s_instance.m_currentSoftCursor = soft;
                s_instance.m_rect.width = soft.m_dimensions.x;
                s_instance.m_rect.height = soft.m_dimensions.y;
                return;
			}
		}

		s_instance.m_softCursorsEnabled = false;
		Debug.LogWarning("Did not find SoftCursor: " + name);
	}

	/// <summary>
	/// Unlike the soft case, a null, empty or unknown name leaves the current hard cursor in place.
	/// </summary>
	private static void SetHardCursor(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return;
		}

		if(s_instance.m_currentHardCursor != null && s_instance.m_currentHardCursor.m_name == name)
		{
			return;
		}

		foreach(HardCursor hard in s_instance.m_hardCursors)
		{
			if(hard.m_name == name)
			{
				s_instance.m_currentHardCursor = hard;
				return;
			}
		}

		Debug.LogWarning("Did not find HardCursor: " + name);
    }
	
	/// <summary>
	/// Passes the current name back in, which turns drawing on again and then hits the same-name
	/// early return in SetSoftCursor.
	/// </summary>
	public static void ResetSoftCursor()
	{
		if(s_instance.m_currentSoftCursor != null)
		{
			SetSoftCursor(s_instance.m_currentSoftCursor.m_name);
		}
	}

	public static void ResetHardCursor()
	{
		if(s_instance.m_currentHardCursor != null)
		{
			SetHardCursor(s_instance.m_currentHardCursor.m_name);
		}
	}

	public static void ResetCursor()
	{
		ResetSoftCursor();
		ResetHardCursor();
	}

	/// <summary>
	/// Registered in Awake to run on exit to title. It trims the stack down to its bottom entry but
	/// does not apply that entry.
	/// </summary>
	private static void ResetToDefault()
	{
		while (s_instance.m_cursorStates.Count > 1)
		{
			s_instance.m_cursorStates.RemoveAt(0);
		}
	}

	/// <summary>
	/// A missing current cursor becomes a null name, which SetSoftCursor treats as drawing off and
	/// SetHardCursor ignores.
	/// </summary>
	private static CursorState GetCursorState()
	{
		return new CursorState
		(
			s_instance.m_currentHardCursor,
			s_instance.m_currentSoftCursor
		);
	}

	private static void SetCursorState(CursorState state)
	{
		if(state != null)
		{
			SetHardCursor(state.m_hardName);
			SetSoftCursor(state.m_softName);
		}
	}

	protected void Awake() 
	{
		if(s_instance == null)	
		{
			s_instance = this;
			SystemGUI.OnExitToTitleCleanup += new SystemGUI.OnExitToTitleHandler(ResetToDefault);
		}
		else
		{
			Debug.LogWarning("Multiple instances of CursorController singleton.");
		}
	}

	protected void Start()
	{
		// Needs at least one hard cursor. The stack is still empty here, so this push becomes the
		// bottom state that PopCursor keeps.
		PushCursor(m_hardCursors[0].m_name);
		Visible = true;
	}

	protected void OnGUI()
	{
		if(m_softCursorsEnabled && m_visible && m_currentSoftCursor != null)
		{
			GUI.depth = 0;
			m_rect.x = Input.mousePosition.x + m_currentSoftCursor.m_offset.x;
			// Mouse coordinates count up from the bottom of the screen, while GUI coordinates
			// count down from the top. On a screen 768 high, with mouse y 700 and offset y -8, the
			// rect's top is at 60.
			m_rect.y = Screen.height - Input.mousePosition.y + m_currentSoftCursor.m_offset.y;
			GUI.DrawTexture(m_rect, m_currentSoftCursor.m_graphic);
		}
	}

}

[System.Serializable]
public class SoftCursor
{
	public string m_name;
	public Texture2D m_graphic;
	public Vector2 m_dimensions;
	public Vector2 m_offset;
}

[System.Serializable]
public class HardCursor
{
	public string m_name;
	public string m_filename;
}

public class CursorState
{
	public string m_hardName;
	public string m_softName;

	public CursorState(HardCursor hCursor, SoftCursor sCursor)
	{
		m_hardName = hCursor != null ? hCursor.m_name : null;
		m_softName = sCursor != null ? sCursor.m_name : null;
	}

	public CursorState(string hCursor, string sCursor)
	{
		m_hardName = hCursor;
		m_softName = sCursor;
	}

	public override string ToString()
	{
		return "Hard Cursor: " + m_hardName + "\nSoft Cursor: " + m_softName;
	}
}
