/*
 * A single OnOptionChange callback; same shape as IOptionListener but a separate type.
 */
#pragma warning disable 1591

public interface IOptionControlled
{
	void OnOptionChange();
}
