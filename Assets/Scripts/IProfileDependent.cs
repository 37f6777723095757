/*
 * Objects that react to a profile reset through ProfileReset.
 */
#pragma warning disable 1591

public interface IProfileDependent
{
	void ProfileReset();	
}
