/*
 * Bit values 1, 2 and 4, so types combine with bitwise OR; for example, Badge | Alert is 5.
 */
#pragma warning disable 1591

public enum RemoteNotificationType
{
    None = 0,
    Badge = 1,
    Sound = 2,
    Alert = 4
}
