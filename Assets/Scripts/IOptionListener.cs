/*
 * A single OnOptionChange callback, identical in shape to IOptionControlled.
 */
#pragma warning disable 1591

public interface IOptionListener
{
	void OnOptionChange();
}
