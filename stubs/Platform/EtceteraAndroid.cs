// Stand-in for the Android utility plugin's EtceteraAndroid: the native alert is printed.
using UnityEngine;

public static class EtceteraAndroid
{
	public static void showAlert(string title, string message, string positiveButton)
	{
		Debug.Log("EtceteraAndroid.showAlert(" + title + ", " + message + ", " + positiveButton + ")");
	}
}
