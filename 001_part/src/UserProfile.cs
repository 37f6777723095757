using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// A named save: a folder (kept by ProfileManager) holding a file with the profile's name and one
/// file per IProfileData the game registered (StateManager "vars", Book "journal",
/// DifficultyManager "difficulty"), each holding that data's lines.
///
/// Every file ends with a line "#end &lt;line count&gt; &lt;checksum&gt;", so a file that was cut
/// short or changed outside the game is found out; a profile whose files cannot be read back, or
/// whose save could not be read back, is Corrupted. A save writes each file beside the old one
/// and then replaces it, so a save that breaks off leaves the previous file whole.
/// </summary>
public class UserProfile
{
	// Data ----------------------------------------------------------------------

	protected const string kNameFile = "profile";
	protected const string kExtension = ".txt";
	protected const string kTemporaryExtension = ".tmp";
	protected const string kTrailerTag = "#end";

	protected static readonly Encoding s_encoding = new UTF8Encoding( false );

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
	/// Writes every registered saver's lines to this profile's folder, then reads them back.
	/// </summary>
	public void Save()
	{
		bool readBack = true;
		try
		{
			Directory.CreateDirectory( m_folder );
			readBack &= WriteFile( kNameFile, new string[] { Name } );

			// A second live saver with the same file name (a duplicate singleton) does not
			// overwrite the first one's file.
			HashSet<string> written = new HashSet<string>();
			foreach ( IProfileData data in RegisteredData() )
			{
				if ( written.Add( data.FileName ) )
				{
					readBack &= WriteFile( data.FileName, data.SaveToStrings() ?? new string[ 0 ] );
				}
			}
		}
		catch ( IOException e )
		{
			Debug.LogError( "Could not save the profile " + Name + ": " + e.Message );
			readBack = false;
		}
		catch ( UnauthorizedAccessException e )
		{
			Debug.LogError( "Could not save the profile " + Name + ": " + e.Message );
			readBack = false;
		}

		if ( !readBack )
		{
			Debug.LogError( "The profile " + Name + " could not be read back after saving." );
			Corrupted = true;
		}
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
			// A save broken off between removing the old file and moving the new one in leaves
			// only the new one.
			if ( !File.Exists( path ) && File.Exists( path + kTemporaryExtension ) )
			{
				path += kTemporaryExtension;
			}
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
	/// Writes a new profile: its folder and its name file, read back at once.
	/// </summary>
	internal void Create()
	{
		bool readBack;
		try
		{
			Directory.CreateDirectory( m_folder );
			readBack = WriteFile( kNameFile, new string[] { Name } );
		}
		catch ( IOException e )
		{
			Debug.LogError( "Could not create the profile " + Name + ": " + e.Message );
			readBack = false;
		}
		catch ( UnauthorizedAccessException e )
		{
			Debug.LogError( "Could not create the profile " + Name + ": " + e.Message );
			readBack = false;
		}

		if ( !readBack )
		{
			Corrupted = true;
		}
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
	/// Writes the lines beside the file, replaces the file with it, and tells whether the file
	/// reads back as the same lines.
	/// </summary>
	protected bool WriteFile( string fileName, string[] lines )
	{
		string path = PathOf( fileName );
		string temporary = path + kTemporaryExtension;

		File.WriteAllText( temporary, Pack( lines ), s_encoding );
		if ( File.Exists( path ) )
		{
			File.Delete( path );
		}
		File.Move( temporary, path );

		string[] stored = ReadFile( path );
		if ( stored == null || stored.Length != lines.Length )
		{
			return false;
		}
		for ( int i = 0; i < lines.Length; ++i )
		{
			if ( stored[ i ] != ( lines[ i ] ?? string.Empty ) )
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The lines of a file, or null when it cannot be read or fails its check.
	/// </summary>
	protected static string[] ReadFile( string path )
	{
		try
		{
			return Unpack( File.ReadAllText( path, s_encoding ) );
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
		string[] stored = new string[ lines.Length ];
		for ( int i = 0; i < lines.Length; ++i )
		{
			stored[ i ] = lines[ i ] ?? string.Empty;
			text.Append( stored[ i ] ).Append( '\n' );
		}
		text.Append( kTrailerTag ).Append( ' ' ).Append( lines.Length.ToString( CultureInfo.InvariantCulture ) );
		text.Append( ' ' ).Append( Checksum( stored ) ).Append( '\n' );
		return text.ToString();
	}

	protected static string[] Unpack( string text )
	{
		if ( !text.EndsWith( "\n" ) )
		{
			return null;
		}

		// The text ends with a newline, so the last part is empty and the one before it is the
		// trailer.
		string[] parts = text.Split( '\n' );
		int trailerIndex = parts.Length - 2;
		if ( trailerIndex < 0 )
		{
			return null;
		}

		string[] trailer = parts[ trailerIndex ].Split( ' ' );
		string[] lines = new string[ trailerIndex ];
		Array.Copy( parts, lines, trailerIndex );

		int count;
		if ( trailer.Length != 3 || trailer[ 0 ] != kTrailerTag ||
		     !int.TryParse( trailer[ 1 ], NumberStyles.None, CultureInfo.InvariantCulture, out count ) ||
		     count != lines.Length || trailer[ 2 ] != Checksum( lines ) )
		{
			return null;
		}
		return lines;
	}

	protected static string Checksum( string[] lines )
	{
		using ( MD5 md5 = MD5.Create() )
		{
			byte[] hash = md5.ComputeHash( s_encoding.GetBytes( string.Join( "\n", lines ) ) );
			StringBuilder hex = new StringBuilder();
			foreach ( byte b in hash )
			{
				hex.Append( b.ToString( "x2", CultureInfo.InvariantCulture ) );
			}
			return hex.ToString();
		}
	}
}
