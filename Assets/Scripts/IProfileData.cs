/*
 * Profile data that saves to and loads from string arrays under a file name.
 */
#pragma warning disable 1591

public interface IProfileData
{
	string FileName
	{
		get;
	}
	
	string[] SaveToStrings();
	void LoadFromStrings(string[] strings);
}
