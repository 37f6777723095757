/*
 * What a strategy guide button does: Open, Close or Toggle.
 */
#pragma warning disable 1591

public enum StrategyGuideButtonType
{
    Open,
    Close,
    Toggle
}
