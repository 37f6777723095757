using UnityEngine;
using System.IO;

/// <summary>
/// Where the game reads and writes its files.
/// </summary>
public static class Paths
{
	// Data ----------------------------------------------------------------------

	private const string kGameAppDataFolder = "GameAppData";

	// Properties ----------------------------------------------------------------

	/// <summary>
	/// The writable folder of the game's own files (settings, profiles, state dumps) under
	/// Application.persistentDataPath. It ends with a separator, so callers append file names, and
	/// it is created when missing.
	/// </summary>
	public static string GameAppDataPath
	{
		get
		{
			string path = Path.Combine( Application.persistentDataPath, kGameAppDataFolder ) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory( path );
			return path;
		}
	}

	/// <summary>
	/// The read-only folder shipped with the build; callers add the separator themselves.
	/// </summary>
	public static string StreamingAssetsPath
	{
		get
		{
			return Application.streamingAssetsPath;
		}
	}
}
