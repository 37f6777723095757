/*
 * Anything that can be skipped through a parameterless Skip call.
 */
#pragma warning disable 1591

public interface ISkippable
{
    void Skip();
}
