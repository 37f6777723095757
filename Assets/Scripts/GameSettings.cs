/*
 * Stores audio volumes, brightness and the left-handed flag in prefs.ini under the game's app data
 * path, as key=value lines, and reads them back. SaveSettings rewrites the whole file from
 * AudioManager, the brightness field and HybridInput. LoadSettings applies defaults and picks a
 * fullscreen resolution when the file is absent. Otherwise it applies each recognised line, so
 * keys that are missing or fail to parse keep their current values.
 */
using System.Globalization;
using System.IO;
using UnityEngine;

public class GameSettings {
	public static bool Widescreen {
		get;
		set;
	}
	public static int brightness = 128;

	public const string sfxVolumeKey = "sfxVolume";
	public const string bgmVolumeKey = "bgmVolume";
	public const string voiceVolumeKey = "voiceVolume";
	public const string brightnessKey = "brightness";
	public const string lefthandedKey = "lefthanded";

	public static string SettingsFilePath {
		get { return Paths.GameAppDataPath + "prefs.ini"; }
	}

	public static void SaveSettings() {
		StreamWriter writer = File.CreateText(SettingsFilePath);
		// Invariant culture keeps '.' as the decimal separator, which matches the invariant
		// parsing in LoadSettings on any locale.
		writer.WriteLine(sfxVolumeKey + "=" + AudioManager.SFXVolume.ToString(CultureInfo.InvariantCulture));
		writer.WriteLine(bgmVolumeKey + "=" + AudioManager.BGMVolume.ToString(CultureInfo.InvariantCulture));
		writer.WriteLine(voiceVolumeKey + "=" + AudioManager.VoiceVolume.ToString(CultureInfo.InvariantCulture));
		writer.WriteLine(brightnessKey + "=" + brightness.ToString(CultureInfo.InvariantCulture));
		// The bool is written with its default text, "True" or "False", which bool.TryParse
		// accepts on load.
		writer.WriteLine(lefthandedKey + "=" + HybridInput.MirrorTouchscreenOffset);
		writer.Close();
	}

	public static void LoadSettings() {
		if (!File.Exists(SettingsFilePath)) {
			Debug.LogWarning("Could not find prefs.ini, using default settings");
			float defaultVolume = .7f;
			AudioManager.AmbVolume = defaultVolume;
			AudioManager.SFXVolume = defaultVolume;
			AudioManager.BGMVolume = .7f;
			AudioManager.VoiceVolume = .7f;
			brightness = 128;
			Widescreen = false;
			Resolution[] resolutions = Screen.resolutions;
			// Uses fullscreen 1280x800 and marks the game widescreen when the display lists that
			// mode; otherwise it falls back to 1024x768.
			foreach (Resolution resolution in resolutions) {
				if (resolution.width == 1280 && resolution.height == 800) {
					Screen.SetResolution(1280, 800, true);
					Widescreen = true;
				}
			}
			if (!Widescreen) {
				Screen.SetResolution(1024, 768, true);
				Widescreen = false;
			}
			return;
		}

		StreamReader reader = File.OpenText(SettingsFilePath);
		while (!reader.EndOfStream) {
			string line = reader.ReadLine();
			// A line such as "bgmVolume=0.5" splits into exactly two parts; a line with no '=' or
			// with more than one is skipped with a warning.
			string[] assignment = line.Split('=');
			if (assignment.Length != 2) {
				Debug.LogWarning("Invalid line in prefs.ini: " + line);
				continue;
			}
			switch (assignment[0]) {
				case sfxVolumeKey:
					float fVolume;
					if (float.TryParse(assignment[1], NumberStyles.Any, CultureInfo.InvariantCulture, out fVolume)) {
						var volume = fVolume;
						// The sfx value also sets the ambient volume, since no separate ambient
						// key is written or read.
						AudioManager.AmbVolume = volume;
						AudioManager.SFXVolume = volume;
					}
					break;
				case bgmVolumeKey:
					float fBgmVolume;
					if (float.TryParse(assignment[1], NumberStyles.Any, CultureInfo.InvariantCulture, out fBgmVolume))
						AudioManager.BGMVolume = fBgmVolume;
					break;
				case voiceVolumeKey:
					float fVoiceVolume;
					if (float.TryParse(assignment[1], NumberStyles.Any, CultureInfo.InvariantCulture, out fVoiceVolume))
						AudioManager.VoiceVolume = fVoiceVolume;
					break;
				case brightnessKey:
					int iBrightness;
					if (int.TryParse(assignment[1], NumberStyles.Any, CultureInfo.InvariantCulture, out iBrightness))
						brightness = iBrightness;
					break;
				case lefthandedKey:
					bool bLeftHanded;
					if (bool.TryParse(assignment[1], out bLeftHanded))
						HybridInput.MirrorTouchscreenOffset = bLeftHanded;
					break;
			}
		}

		reader.Close();
	}

}
