/*
 * Objects that carry a settable integer StateID.
 */
#pragma warning disable 1591

public interface IMetaStateLinked
{
	int StateID { get; set; }	
}
