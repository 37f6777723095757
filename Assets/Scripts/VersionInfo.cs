using UnityEngine;

/// <summary>
/// Build information shown in the settings menu.
/// </summary>
public static class VersionInfo
{
	// Properties ----------------------------------------------------------------

	public static string ProductName
	{
		get
		{
			return "Hidden Object Adventure";
		}
	}

	/// <summary>
	/// The platform the build runs on.
	/// </summary>
	public static string TargetName
	{
		get
		{
			return Application.platform.ToString();
		}
	}

	/// <summary>
	/// The source revision of the build; 0 for a build made outside version control.
	/// </summary>
	public static string Revision
	{
		get
		{
			return "0";
		}
	}
}
