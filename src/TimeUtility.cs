/// <summary>
/// Time conversions for the count-down labels.
/// </summary>
public static class TimeUtility
{
    public const int SecondsToMinutes = 60;
}
