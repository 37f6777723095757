/*
 * Objects bound to a MetaState controller, with change and sync callbacks.
 */
#pragma warning disable 1591

public interface IMetaStateControlled
{
	MetaState Controller { get; set; }
	void OnMetaStateChange();
	void SyncToMetaState();
}
