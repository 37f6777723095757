/*
 * Loads the game settings when the component starts and saves them when the application quits.
 */
using UnityEngine;

public class SaveGameSettingsOnExit : MonoBehaviour {
	
	void Start () {
		GameSettings.LoadSettings();
	}
	
	void OnApplicationQuit () {
		Debug.Log("Quit detected. Saving Game Settings.");
		GameSettings.SaveSettings();
	}
}
