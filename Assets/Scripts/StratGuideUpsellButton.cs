/*
 * Draws an image button in the configured GUI modes that opens a web address read from a file in
 * the streaming assets folder. DrawGUI shows the button only while the OptionControlled component
 * on the same object reports Enabled. A click calls Launch, which reads the file's first line,
 * checks that it is a web address and opens it outside the editor.
 */
using System;
using System.IO;
using UnityEngine;

public class StratGuideUpsellButton : SystemGUIModule
{
    [SerializeField]
    protected string[] m_activeModes;

    [SerializeField]
    protected ScriptableRect m_area;

    [SerializeField]
    protected string m_externalURLFilename;
	
    public override string[] ActiveModes
    {
        get { return m_activeModes; }
    }

	
    public override void DrawGUI()
    {
        // Because && short-circuits, a disabled option draws no button at all.
        if (GetComponent<OptionControlled>().Enabled &&
            GUI.Button(m_area, String.Empty, "StratGuideUpsellButton"))
        {
            Launch();
        }
    }

	
    private void Launch()
    {
        string path = Paths.StreamingAssetsPath + Path.DirectorySeparatorChar + m_externalURLFilename;
        FileInfo info = new FileInfo(path);

        if (!info.Exists)
        {
            Debug.Log("No URL file found at: " + path);
            return;
        }

        // Any failure in reading or parsing is caught below and logged as a warning, for example
        // an unreadable file or a first line that is empty or not a valid URI.
        try
        {
            StreamReader sr = info.OpenText();
            string URLString = sr.ReadLine();
            sr.Close();

            Uri url = new Uri(URLString);
            // Accepts any scheme containing "http", so both http and https pass.
            if (url.Scheme.IndexOf("http") < 0)
            {
                Debug.LogWarning("URL found, but is not a web address.");
                return;
            }

            if (Application.isEditor)
                Debug.Log("Not going to URL because you're in the editor.");
            else
            {
                Debug.Log("Going to URL: " + URLString);
                Application.OpenURL(URLString);
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning("URL file found, but there was a problem: " + ex);
        }
    }
}
