/*
 * Actions for strategy guide navigation buttons: Previous, Next or Jump.
 */
#pragma warning disable 1591

public enum StrategyGuideNavButtonType
{
    Previous,
    Next,
    Jump
}
