/*
 * A named menu that other components fill with button draw callbacks; it draws them in order while
 * the GUI mode equals its name. Buttons register through AddButton, usually from their Awake by
 * way of a SystemGUIMenuSignup, and the list stays sorted by draw order. DrawGUI then calls each
 * callback inside the menu's area.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SystemGUIMenu : SystemGUIModule
{
    #region Vars

    [SerializeField]
		protected string m_menuName;
		[SerializeField]
		protected ScriptableRect m_area;
		[SerializeField]
		protected bool m_fillFromBottom = false;
		
		protected List<MenuButtonInfo> m_buttons = new List<MenuButtonInfo>();
		
		protected struct MenuButtonInfo
		{
		    public MenuButtonDrawFunction drawFunction;
		    public float drawOrder;
		    
		    public MenuButtonInfo(MenuButtonDrawFunction drawFunction, float drawOrder)
		    {
		        this.drawFunction = drawFunction;
		        this.drawOrder = drawOrder;
		    }
		}
		#endregion

		public delegate void MenuButtonDrawFunction();

		#region Properties

    public override string[] ActiveModes
    {
        get { return new string[] { m_menuName }; }
    }
    #endregion

    #region Methods

    public override void DrawGUI()
    {
        GUILayout.BeginArea(m_area);

        // Flexible space placed before the buttons pushes them to the bottom of the area.
        if (m_fillFromBottom)
        {
            GUILayout.FlexibleSpace();
        }

        foreach (MenuButtonInfo info in m_buttons)
        {
            info.drawFunction();
        }

        GUILayout.EndArea();
    }

    public virtual void AddButton(MenuButtonDrawFunction func, float drawOrder)
    {
        int index = 0;

        // Finds the slot after every entry whose order is less than or equal to the new one, so
        // ties keep registration order. For example, orders [1, 2, 2, 5] plus a new 2 give index
        // 3.
        for (int i = 0; i < m_buttons.Count; ++i)
        {
            if (drawOrder < m_buttons[i].drawOrder)
            {
                break;
            }

            index = i + 1;
        }

        m_buttons.Insert(index, new MenuButtonInfo(func, drawOrder));
    }

    public override void HandleEscape()
    {
        // Escape quits the application only from the menu named "main"; other menus ignore it.
        if (m_menuName == "main")
        {
            Debug.Log("Quitting in response to KeyCode.Escape");
            Application.Quit();
        }
    }
    #endregion
}

/// <summary>
/// Pair of target menu and draw order, set in the inspector and used by button components when they
/// register.
/// </summary>
[Serializable]
public class SystemGUIMenuSignup
{
    public SystemGUIMenu menu;
    public float drawOrder;
}
