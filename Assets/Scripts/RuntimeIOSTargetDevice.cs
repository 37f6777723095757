/*
 * Which iOS devices a build targets: iPhone, iPad or both.
 */
#pragma warning disable 1591

public enum RuntimeIOSTargetDevice
{
    iPhoneOnly,
    iPadOnly,
    iPhoneAndiPad
}
