using UnityEngine;
using System.Collections;

[AddComponentMenu( "" )]
public class ShowGUIAction: Action
{
	public bool m_showGUI;

	public override string ActionName
	{
		get
		{
			if ( m_showGUI )
			{
				return "Show GUI";
			}
			return "Hide GUI";
		}
	}

	protected override IEnumerator _StartAction( ActionProcessor processor )
	{
		if ( !m_showGUI )
		{
			// Hiding the interface closes the character dialog as a side effect of showing it.
			CharacterDialog.Show( true, false, false ); // fake-show the char. dialog to dismiss it if it was open
		}
		else
		{
			CharacterDialog.Hide( true, false ); // allow it to come back after showing the gui
		}
		GameGUIManager.Visible = m_showGUI;
		GameGUIManager.Interactive = m_showGUI;
		yield break;
	}

	public override Coroutine Skip( ActionProcessor processor )
	{
		// A skip toggles the interface but leaves the character dialog as it was.
		GameGUIManager.Visible = m_showGUI;
		GameGUIManager.Interactive = m_showGUI;

		return null;
	}
}
