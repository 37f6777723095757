/*
 * Paired callbacks for when a lockout is enabled or disabled.
 */
#pragma warning disable 1591

public interface ILockoutWatcher
{
	void OnLockoutEnable();
	void OnLockoutDisable();
}
