/// <summary>
/// 时间格式化.
/// </summary>
public static class DateTimeUtils
{
    /// <summary>
    /// Seconds as "mm:ss" (a video position).
    /// </summary>
    public static string FormatTime(float seconds)
    {
        int s = (int)seconds;
        return string.Format("{0:D2}:{1:D2}", s / 60, s % 60);
    }

    /// <summary>
    /// Seconds as "HH:mm:ss" (a call's length).
    /// </summary>
    public static string FormatTime1(int seconds)
    {
        return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }
}
