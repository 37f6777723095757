/*
 * Logs the file name, then passes it to the native `UnitySetWallpaper` plugin.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class SetWallpapers {
	[DllImport ("UnitySetWallpaper")]
	static extern void SetDesktopWallpaper(string PATH);
	public static void Set(string FILENAME){
		Debug.Log ("Setting Wallpaper: "+FILENAME);
		SetDesktopWallpaper(FILENAME);
	}
}
