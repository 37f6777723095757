/*
 * Builds a named menu from buttons that other components register at runtime, each as a draw
 * callback plus a numeric draw order. AddButton keeps the list sorted by that order, and DrawGUI
 * calls every callback in turn inside the configured screen area. The menu is active only in the
 * mode matching its own name, and Escape quits the application only when that name is "main".
 */
using UnityEngine;
using System.Collections.Generic;

public class ExtrasMenu : SystemGUIModule
{
	[SerializeField]
	protected string m_menuName;

	[SerializeField]
	protected ScriptableRect m_area; // The position on screen.

	[SerializeField]
	protected bool m_fillFromBottom;

	protected List<MenuButtonInfo> m_buttons = new List<MenuButtonInfo>();

	public override string[] ActiveModes
	{
		get
		{
			return new string[] { m_menuName };
		}
	}

	public override void DrawGUI()
	{
		GUILayout.BeginArea(m_area);

		// Draw buttons.
		foreach (MenuButtonInfo button in m_buttons)
		{
			button.drawFunction();
		}

		GUILayout.EndArea();
	}

	protected struct MenuButtonInfo
	{
		public MenuButtonInfo(MenuButtonDrawFunction drawFunction, float drawOrder)
		{
			this.drawFunction = drawFunction;
			this.drawOrder = drawOrder;
		}
		public MenuButtonDrawFunction drawFunction;
		public float drawOrder;
	}

	public delegate void MenuButtonDrawFunction();

	/// <summary>
	/// Inserts after every entry with an equal or lower order, so ties keep their registration
	/// order; e.g. with orders [1, 3, 3], a new 3 goes to index 3 and a new 2 goes to index 1.
	/// </summary>
	public virtual void AddButton(MenuButtonDrawFunction func, float drawOrder)
	{
		int i = 0;

		// Find insert index.
		for (int j = 0; j < m_buttons.Count; j++)
		{
			MenuButtonInfo item = m_buttons[j];

			if (drawOrder < item.drawOrder)
				break;

			i = j + 1;
		}
		
		m_buttons.Insert(i, new MenuButtonInfo(func, drawOrder));
	}

	public override void HandleEscape()
	{
		if (m_menuName == "main")
		{
			Debug.Log("Quitting in response to KeyCode.Escape");
			Application.Quit();
		}
	}
}

/// <summary>
/// Serializable pair of a target menu and a draw order, matching the two values AddButton needs.
/// </summary>
[System.Serializable]
public class ExtrasSignup
{
	public ExtrasMenu menu;
	public float drawOrder;
}
