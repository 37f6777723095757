#pragma warning disable 1591

/// <summary>
/// Identifies the options layer.
/// </summary>
public enum OptionLayer
{
	//Whole build options. Intended to be used for options that remain constant accross the entirety of the build,
	//ie, a demo version that has the same interface options
	Build,
	//The default options that are applied across every profile.
	Global,
	//The options that are attached to a profile, and override the Global options
	Profile
}
