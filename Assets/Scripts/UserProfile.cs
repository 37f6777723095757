using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// A named save: a folder (kept by ProfileManager) holding a file with the profile's name and one
/// file per IProfileData the game registered (StateManager "vars", Book "journal",
/// DifficultyManager "difficulty"), each holding that data's lines.
///
/// Every file ends with a line "#end &lt;line count&gt;", so a file that was cut short or lost
/// lines is found out; a profile whose files cannot be read back, or that could not be written,
/// is Corrupted.
/// </summary>
public class UserProfile
{
	// Data ----------------------------------------------------------------------

	protected const string kNameFile = "profile";
	protected const string kExtension = ".txt";
	protected const string kTrailerTag = "#end";

	/// <summary>
	/// The game's savers, in the order they registered.
	/// </summary>
	protected static List<IProfileData> s_data = new List<IProfileData>();

	/// <summary>
	/// The profile's folder, ending with a separator.
	/// </summary>
	protected string m_folder;

	// Construction --------------------------------------------------------------

	internal UserProfile( string name, string folder )
	{
		Name = name;
		m_folder = folder;
	}

	// Properties ----------------------------------------------------------------

	public string Name
	{
		get;
		private set;
	}

	public bool Corrupted
	{
		get;
		private set;
	}

	internal string Folder
	{
		get
		{
			return m_folder;
		}
	}

	// Methods -------------------------------------------------------------------

	/// <summary>
	/// Adds a saver whose lines every profile saves and loads.
	/// </summary>
	public static void RegisterData( IProfileData data )
	{
		if ( data != null && !s_data.Contains( data ) )
		{
			s_data.Add( data );
		}
	}

	/// <summary>
	/// Writes every registered saver's lines to this profile's folder.
	/// </summary>
	public void Save()
	{
		Write( true );
	}

	/// <summary>
	/// Hands every registered saver its lines: an empty array when this profile has no file for
	/// it (a new profile) or when its file cannot be read back.
	/// </summary>
	public void Load()
	{
		foreach ( IProfileData data in RegisteredData() )
		{
			string[] lines = new string[ 0 ];
			string path = PathOf( data.FileName );
			if ( File.Exists( path ) )
			{
				string[] stored = ReadFile( path );
				if ( stored == null )
				{
					Debug.LogError( "The " + data.FileName + " file of the profile " + Name + " cannot be read back." );
					Corrupted = true;
				}
				else
				{
					lines = stored;
				}
			}

			try
			{
				data.LoadFromStrings( lines );
			}
			catch ( Exception e )
			{
				Debug.LogError( "The " + data.FileName + " data of the profile " + Name + " could not be loaded: " + e.Message );
				Corrupted = true;
			}
		}
	}

	/// <summary>
	/// Removes the profile's folder from disk and the profile from ProfileManager's list.
	/// </summary>
	public void Delete()
	{
		try
		{
			if ( Directory.Exists( m_folder ) )
			{
				Directory.Delete( m_folder, true );
			}
		}
		catch ( IOException e )
		{
			Debug.LogError( "Could not delete the profile " + Name + ": " + e.Message );
		}
		catch ( UnauthorizedAccessException e )
		{
			Debug.LogError( "Could not delete the profile " + Name + ": " + e.Message );
		}

		ProfileManager.Forget( this );
	}

	/// <summary>
	/// Writes a new profile: its folder and its name file.
	/// </summary>
	internal void Create()
	{
		Write( false );
	}

	/// <summary>
	/// Reads the name file and checks every file of the folder; a profile with a file that cannot
	/// be read back is Corrupted (and stays so).
	/// </summary>
	internal void Verify()
	{
		bool readBack = true;
		try
		{
			string[] nameLines = ReadFile( PathOf( kNameFile ) );
			if ( nameLines != null && nameLines.Length == 1 )
			{
				Name = nameLines[ 0 ];
			}
			else
			{
				readBack = false;
			}

			foreach ( string path in Directory.GetFiles( m_folder, "*" + kExtension ) )
			{
				if ( ReadFile( path ) == null )
				{
					readBack = false;
				}
			}
		}
		catch ( IOException )
		{
			readBack = false;
		}
		catch ( UnauthorizedAccessException )
		{
			readBack = false;
		}

		if ( !readBack )
		{
			Debug.LogWarning( "The profile " + Name + " cannot be read back." );
			Corrupted = true;
		}
	}

	/// <summary>
	/// The live savers; destroyed ones are dropped.
	/// </summary>
	protected static List<IProfileData> RegisteredData()
	{
		s_data.RemoveAll( delegate( IProfileData data ) {
			UnityEngine.Object unityObject = data as UnityEngine.Object;
			return (object)unityObject != null && unityObject == null;
		} );
		return new List<IProfileData>( s_data );
	}

	protected string PathOf( string fileName )
	{
		return m_folder + fileName + kExtension;
	}

	/// <summary>
	/// Writes the folder and the name file and, with withData, every registered saver's lines; a
	/// profile that cannot be written is Corrupted.
	/// </summary>
	protected void Write( bool withData )
	{
		try
		{
			Directory.CreateDirectory( m_folder );
			WriteFile( kNameFile, new string[] { Name } );
			if ( withData )
			{
				// A second live saver with the same file name (a duplicate singleton) does not
				// overwrite the first one's file.
				HashSet<string> written = new HashSet<string>();
				foreach ( IProfileData data in RegisteredData() )
				{
					if ( written.Add( data.FileName ) )
					{
						WriteFile( data.FileName, data.SaveToStrings() ?? new string[ 0 ] );
					}
				}
			}
			return;
		}
		catch ( IOException e )
		{
			Debug.LogError( "Could not write the profile " + Name + ": " + e.Message );
		}
		catch ( UnauthorizedAccessException e )
		{
			Debug.LogError( "Could not write the profile " + Name + ": " + e.Message );
		}
		Corrupted = true;
	}

	protected void WriteFile( string fileName, string[] lines )
	{
		File.WriteAllText( PathOf( fileName ), Pack( lines ) );
	}

	/// <summary>
	/// The lines of a file, or null when it cannot be read or fails its check.
	/// </summary>
	protected static string[] ReadFile( string path )
	{
		try
		{
			return Unpack( File.ReadAllText( path ) );
		}
		catch ( IOException )
		{
			return null;
		}
		catch ( UnauthorizedAccessException )
		{
			return null;
		}
	}

	/// <summary>
	/// Each line ends with a newline, and the trailer line follows.
	/// </summary>
	protected static string Pack( string[] lines )
	{
		StringBuilder text = new StringBuilder();
		foreach ( string line in lines )
		{
			text.Append( line ).Append( '\n' );
		}
		return text.Append( Trailer( lines.Length ) ).Append( '\n' ).ToString();
	}

	/// <summary>
	/// The lines before the trailer, or null when the text does not end with the trailer of its
	/// line count.
	/// </summary>
	protected static string[] Unpack( string text )
	{
		// The text ends with a newline, so the last part is empty and the one before it is the
		// trailer.
		string[] parts = text.Split( '\n' );
		int count = parts.Length - 2;
		if ( count < 0 || parts[ count + 1 ].Length != 0 || parts[ count ] != Trailer( count ) )
		{
			return null;
		}

		string[] lines = new string[ count ];
		Array.Copy( parts, lines, count );
		return lines;
	}

	protected static string Trailer( int lineCount )
	{
		return kTrailerTag + " " + lineCount.ToString( CultureInfo.InvariantCulture );
	}
}
