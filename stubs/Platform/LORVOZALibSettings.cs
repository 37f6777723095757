// Stand-in for the publisher library's build setting (LORVOZALibSettings.EnableLORVOZALib).
// Enabled: this build ships the library's Android bridge (Assets/Scripts/galdevex_lorvoza.cs) with
// exactly the services the flag gates (ads, more games, privacy, terms, analytics), SystemGUI
// carries the list of menu modes that show ads, and Support, rating and tutorial code call the
// library unconditionally. The flag unlocks no content.
public static class LORVOZALibSettings
{
	// Properties ---

	/// <summary>
	/// True in this build.
	/// </summary>
	public static bool EnableLORVOZALib
	{
		get { return true; }
	}
}
