using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

/// <summary>
/// The saved profiles (one folder each under Paths.GameAppDataPath + "Profiles") and the current
/// one. Setting the current profile remembers it as the last profile, resets every registered
/// IProfileDependent and loads the profile, so the menus see its progress at once.
/// </summary>
public static class ProfileManager
{
	// Data ----------------------------------------------------------------------

	private const string kProfilesFolder = "Profiles";
	private const string kProfileFolderPrefix = "Profile_";
	private const string kTestProfileFolder = "TestProfile";
	private const string kTestProfileName = "Test";
	private const string kLastProfileFile = "lastprofile.txt";

	private static List<UserProfile> s_profiles;
	private static UserProfile s_currentProfile;
	private static List<IProfileDependent> s_dependents = new List<IProfileDependent>();

	// Properties ----------------------------------------------------------------

	public static UserProfile CurrentProfile
	{
		get
		{
			return s_currentProfile;
		}
		set
		{
			// The test profile is not one of the saved profiles, so it is never the last one.
			bool saved = ( value != null && ProfileList.Contains( value ) );
			if ( value == s_currentProfile )
			{
				return;
			}

			s_currentProfile = value;
			if ( value == null )
			{
				return;
			}

			if ( saved )
			{
				RememberLastProfile( value );
			}

			// Reset first: a dependent's reset must not undo what the load brings in.
			ResetDependents();
			value.Load();
		}
	}

	/// <summary>
	/// The saved profiles, by name; read from disk on first use and by RefreshProfiles.
	/// </summary>
	public static UserProfile[] Profiles
	{
		get
		{
			return ProfileList.ToArray();
		}
	}

	/// <summary>
	/// The list is read on first use.
	/// </summary>
	private static List<UserProfile> ProfileList
	{
		get
		{
			if ( s_profiles == null )
			{
				RefreshProfiles();
			}
			return s_profiles;
		}
	}

	private static string ProfilesPath
	{
		get
		{
			return Paths.GameAppDataPath + kProfilesFolder + Path.DirectorySeparatorChar;
		}
	}

	private static string LastProfilePath
	{
		get
		{
			return Paths.GameAppDataPath + kLastProfileFile;
		}
	}

	// Methods -------------------------------------------------------------------

	/// <summary>
	/// Reads the list of profiles from disk again. Profiles already known keep their objects (so
	/// the current profile stays one of them); each one's files are checked.
	/// </summary>
	public static void RefreshProfiles()
	{
		string root = ProfilesPath;
		List<UserProfile> found = new List<UserProfile>();
		try
		{
			Directory.CreateDirectory( root );
			foreach ( string directory in Directory.GetDirectories( root ) )
			{
				string folder = directory + Path.DirectorySeparatorChar;
				UserProfile profile = Find( folder );
				if ( profile == null )
				{
					profile = new UserProfile( NameFromFolder( directory ), folder );
				}
				profile.Verify();
				found.Add( profile );
			}
		}
		catch ( IOException e )
		{
			Debug.LogError( "Could not read the profiles: " + e.Message );
		}
		catch ( UnauthorizedAccessException e )
		{
			Debug.LogError( "Could not read the profiles: " + e.Message );
		}

		s_profiles = found;
		SortProfiles();
	}

	/// <summary>
	/// A new, empty profile, written to disk at once; null when a profile of that name (in any
	/// letter case) exists already. It does not become current by itself.
	/// </summary>
	public static UserProfile CreateProfile( string name )
	{
		if ( name == null )
		{
			name = string.Empty;
		}

		foreach ( UserProfile profile in ProfileList )
		{
			if ( string.Equals( profile.Name, name, StringComparison.OrdinalIgnoreCase ) )
			{
				Debug.LogWarning( "A profile named \"" + name + "\" exists already." );
				return null;
			}
		}

		UserProfile created = new UserProfile( name, NewFolder( name ) );
		created.Create();
		ProfileList.Add( created );
		SortProfiles();
		return created;
	}

	/// <summary>
	/// The profile that was current last time, if it still exists.
	/// </summary>
	public static UserProfile GetLastProfile()
	{
		string folderName = null;
		try
		{
			if ( File.Exists( LastProfilePath ) )
			{
				folderName = File.ReadAllText( LastProfilePath ).Trim();
			}
		}
		catch ( IOException e )
		{
			Debug.LogWarning( "Could not read the last profile: " + e.Message );
		}
		catch ( UnauthorizedAccessException e )
		{
			Debug.LogWarning( "Could not read the last profile: " + e.Message );
		}

		if ( string.IsNullOrEmpty( folderName ) )
		{
			return null;
		}
		foreach ( UserProfile profile in ProfileList )
		{
			if ( FolderName( profile ) == folderName )
			{
				return profile;
			}
		}
		return null;
	}

	/// <summary>
	/// Removes every corrupted profile (the current one too, which leaves no current profile) and
	/// has the menus tell the player that they are lost.
	/// </summary>
	public static void EnsureProfilesValid()
	{
		RefreshProfiles();

		List<UserProfile> corrupted = ProfileList.FindAll( delegate( UserProfile profile ) {
			return profile.Corrupted;
		} );
		if ( s_currentProfile != null && s_currentProfile.Corrupted && !corrupted.Contains( s_currentProfile ) )
		{
			corrupted.Add( s_currentProfile );
		}

		foreach ( UserProfile profile in corrupted )
		{
			Debug.LogWarning( "The profile " + profile.Name + " is corrupted and is removed." );
			profile.Delete();
		}

		if ( corrupted.Count > 0 )
		{
			SystemGUI.NotifyProfilesCorrupted = true;
		}
	}

	/// <summary>
	/// Makes a fresh profile of its own current, for starting directly in a level. It is kept
	/// apart from the saved profiles and starts empty each time.
	/// </summary>
	public static void UseTestProfile()
	{
		string folder = Paths.GameAppDataPath + kTestProfileFolder + Path.DirectorySeparatorChar;
		try
		{
			if ( Directory.Exists( folder ) )
			{
				Directory.Delete( folder, true );
			}
		}
		catch ( IOException e )
		{
			Debug.LogWarning( "Could not clear the test profile: " + e.Message );
		}
		catch ( UnauthorizedAccessException e )
		{
			Debug.LogWarning( "Could not clear the test profile: " + e.Message );
		}

		UserProfile test = new UserProfile( kTestProfileName, folder );
		test.Create();
		CurrentProfile = test;
	}

	/// <summary>
	/// The dependent's ProfileReset is called whenever another profile becomes current.
	/// </summary>
	public static void RegisterDependent( IProfileDependent dependent )
	{
		if ( dependent != null && !s_dependents.Contains( dependent ) )
		{
			s_dependents.Add( dependent );
		}
	}

	/// <summary>
	/// A deleted profile leaves the list; if it was current, there is no current profile.
	/// </summary>
	internal static void Forget( UserProfile profile )
	{
		if ( s_profiles != null )
		{
			s_profiles.Remove( profile );
		}
		if ( s_currentProfile == profile )
		{
			s_currentProfile = null;
		}

		try
		{
			if ( File.Exists( LastProfilePath ) && File.ReadAllText( LastProfilePath ).Trim() == FolderName( profile ) )
			{
				File.Delete( LastProfilePath );
			}
		}
		catch ( IOException e )
		{
			Debug.LogWarning( "Could not update the last profile: " + e.Message );
		}
		catch ( UnauthorizedAccessException e )
		{
			Debug.LogWarning( "Could not update the last profile: " + e.Message );
		}
	}

	private static void ResetDependents()
	{
		s_dependents.RemoveAll( delegate( IProfileDependent dependent ) {
			UnityEngine.Object unityObject = dependent as UnityEngine.Object;
			return (object)unityObject != null && unityObject == null;
		} );

		foreach ( IProfileDependent dependent in s_dependents.ToArray() )
		{
			dependent.ProfileReset();
		}
	}

	private static void RememberLastProfile( UserProfile profile )
	{
		try
		{
			File.WriteAllText( LastProfilePath, FolderName( profile ) );
		}
		catch ( IOException e )
		{
			Debug.LogWarning( "Could not remember the last profile: " + e.Message );
		}
		catch ( UnauthorizedAccessException e )
		{
			Debug.LogWarning( "Could not remember the last profile: " + e.Message );
		}
	}

	private static UserProfile Find( string folder )
	{
		if ( s_profiles != null )
		{
			foreach ( UserProfile profile in s_profiles )
			{
				if ( profile.Folder == folder )
				{
					return profile;
				}
			}
		}
		return null;
	}

	private static void SortProfiles()
	{
		s_profiles.Sort( delegate( UserProfile a, UserProfile b ) {
			return string.Compare( a.Name, b.Name, StringComparison.OrdinalIgnoreCase );
		} );
	}

	/// <summary>
	/// A folder of its own for a new profile: the prefix and the name's letters and digits,
	/// numbered when taken.
	/// </summary>
	private static string NewFolder( string name )
	{
		string stem = ProfilesPath + kProfileFolderPrefix + Regex.Replace( name, "[^A-Za-z0-9]", "_" );
		string folder = stem;
		for ( int number = 2; Directory.Exists( folder ) || File.Exists( folder ); ++number )
		{
			folder = stem + "_" + number;
		}
		return folder + Path.DirectorySeparatorChar;
	}

	private static string FolderName( UserProfile profile )
	{
		return Path.GetFileName( profile.Folder.TrimEnd( Path.DirectorySeparatorChar ) );
	}

	/// <summary>
	/// The name of a profile whose name file cannot be read.
	/// </summary>
	private static string NameFromFolder( string directory )
	{
		string folderName = Path.GetFileName( directory );
		if ( folderName.StartsWith( kProfileFolderPrefix ) )
		{
			return folderName.Substring( kProfileFolderPrefix.Length );
		}
		return folderName;
	}
}
