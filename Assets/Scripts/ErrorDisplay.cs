/*
 * Collects error, exception and assert log messages in a static list shared by every instance. It
 * shows the oldest message in an on-screen box until OK is pressed, which removes it and shows the
 * next.
 */
using System.Collections.Generic;
using UnityEngine;

public class ErrorDisplay : MonoBehaviour
{
	public const int kErrorBuffer = 256;

    [SerializeField]
	protected Rect m_boxRect;
    [SerializeField]
	protected Rect m_messageRect;
    [SerializeField]
	protected Rect m_buttonRect;

    [SerializeField]
	protected string m_backStyle;
    [SerializeField]
	protected string m_errorStyle;
    [SerializeField]
	protected GUISkin m_skin;
	
	private static List<string> m_errors = new List<string>();

	public static void LogHandler(string condition, string stackTrace, LogType logType)
	{
		if (logType == LogType.Error || logType == LogType.Exception || logType == LogType.Assert)
		{
			// Holds at most 256 messages; later ones are dropped rather than replacing older ones.
			if (m_errors.Count < kErrorBuffer)
				m_errors.Add(condition + "\n" + stackTrace);
		}
	}
	
	private void OnGUI()
	{
		if (m_errors.Count > 0)
		{
			GUI.depth = -100;
			GUI.matrix = Screenx.AdjustedMatrix;
			GUI.skin = m_skin;
			
			GUI.Box(m_boxRect, string.Empty, m_backStyle);
	        // With three errors queued, the header reads "(+ 2 more)".
	        GUI.Label(m_messageRect, "An error has occurred: " + (m_errors.Count > 1 ? "(+ " + (m_errors.Count - 1) + " more)" : string.Empty)
				+ "\n" + m_errors[0] + "\nCheck the log file for details.", m_errorStyle);
	        if (GUI.Button(m_buttonRect, "OK"))
			{
				m_errors.RemoveAt(0);
			}
		}
	}
}
