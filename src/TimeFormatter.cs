using System;

/// <summary>
/// Static helpers that turn whole seconds into display strings. Hours never wrap at 24 outside
/// GetMostSignificantValuesFromRawTime, so GetHHMMSSFromRawTime(90000) gives "25:00:00". Because /
/// and % keep the sign, negative input yields negative parts.
/// </summary>
public class TimeFormatter
{
    /// <summary>
    /// The arguments arrive as strings already padded with "00", so the N2 specifier in these
    /// patterns has no effect on them.
    /// </summary>
    private static string textFormatHHMMSS = @"{0:N2}:{1:N2}:{2:N2}";
    private static string textFormatMMSS = @"{0:N2}:{1:N2}";
    /// <summary>
    /// Each pattern shows two adjacent units, the larger one first.
    /// </summary>
    private static string textFormatDaysHours = @"{0}d {1}h";
    private static string textFormatHoursMinutes = @"{0}h {1}m";
    private static string textFormatMinutesSeconds = @"{0}m {1}s";
    private static string textFormatSeconds = @"{0}s";

    /// <summary>
    /// Looks at the given raw time value (in seconds),
    /// converts it into the seconds-form, 
    /// and returns that as if it was a number from a digital clock.
    /// For example - if the given time is 3600 - it will return 0,
    /// but if it is 3599 - it will return 59.
    /// </summary>
    /// <param name="timeSec">The time in seconds</param>
    /// <returns>A value between 0-59 which represents the seconds time format</returns>
    public static long GetSecondsFromRawTime(long timeSec) => timeSec % 60;

    /// <summary>
    /// Looks at the given raw time value (in seconds),
    /// converts it into the minutes-form, 
    /// and returns that as if it was a number from a digital clock.
    /// For example - if the given time is 3600 - it will return 0,
    /// if it is 3540 - it will return 59.
    /// </summary>
    /// <param name="timeSec">The time in seconds</param>
    /// <returns>A value between 0-59 which represents the minutes time format</returns>
    public static long GetMinutesFromRawTime(long timeSec) => timeSec / 60 % 60;

    /// <summary>
    /// Looks at the given raw time value (in seconds),
    /// and returns the number of whole hours in it.
    /// For example - if the given time is 86400 - it will return 24,
    /// if it is 86340 - it will return 23.
    /// </summary>
    /// <param name="timeSec">The time in seconds</param>
    /// <returns>The number of whole hours</returns>
    public static long GetHoursFromRawTime(long timeSec) => timeSec / 3600;

    /// <summary>
    /// Takes a raw time object (in seconds), converts it to a string,
    /// and returns the hh:mm:ss format of it.
    /// </summary>
    /// <param name="timeSec">The time in seconds</param>
    /// <returns>The time in string-format hh:mm:ss</returns>
    public static string GetHHMMSSFromRawTime(long timeSec) =>
            string.Format(
                textFormatHHMMSS,
                GetHoursFromRawTime(timeSec).ToString("00"),
                GetMinutesFromRawTime(timeSec).ToString("00"),
                GetSecondsFromRawTime(timeSec).ToString("00")
            );

    /// <summary>
    /// Takes a raw time object (in seconds), converts it to a string,
    /// and returns the mm:ss format of it.
    /// </summary>
    /// <param name="timeSec">The time in seconds</param>
    /// <returns>The time in string-format mm:ss</returns>
    public static string GetMMSSFromRawTime(long timeSec) =>
            string.Format(
                textFormatMMSS,
                GetMinutesFromRawTime(timeSec).ToString("00"),
                GetSecondsFromRawTime(timeSec).ToString("00")
            );

    /// <summary>
    /// Takes the given raw time object (in seconds), and formats it in the format of
    /// the most significant values of the time.
    /// For example: if the given time is 1000 (16 minutes and 40 seconds),
    /// it will be formatted in the format of 16 minutes and 40 seconds.
    /// </summary>
    /// <param name="timeSec">The time in seconds</param>
    /// <returns>The time in the most significant value format, with the units appended</returns>
    public static string GetMostSignificantValuesFromRawTime(long timeSec)
    {
        long seconds = GetSecondsFromRawTime(timeSec);
        long minutes = GetMinutesFromRawTime(timeSec);
        // 90061 seconds is 25 whole hours, which splits into 1 day and 1 hour; the minutes and
        // seconds are then left out of the text.
        long hours = GetHoursFromRawTime(timeSec) % 24;
        long days = GetHoursFromRawTime(timeSec) / 24;

        // Added Days
        if (days != 0) {
            // Only the largest non-zero unit and the one below it are shown, even when the lower
            // one is zero: 3600 gives "1h 0m".
            return string.Format(
                textFormatDaysHours,
                days,
                hours
            );
        }

        // Added Hours
        if (hours != 0) {
            return string.Format(
                textFormatHoursMinutes,
                hours,
                minutes
            );
        }

        // Added minutes
        if (minutes != 0) {
            // Anything under a minute, including zero, falls through to the seconds-only text: 0
            // gives "0s".
            return string.Format(
                textFormatMinutesSeconds,
                minutes,
                seconds
            );
        }
        
        // Seconds only format
        return string.Format(
            textFormatSeconds,
            seconds
        );
    }

    /// <summary>
    /// Formats the given time span with its largest unit only,
    /// rounded up to the next half of that unit.
    /// </summary>
    /// <param name="timeSpan">The time span to format</param>
    /// <returns>The time with a single unit appended, or an empty string if there is no time</returns>
    public static string GetShortHumanReadableTime(TimeSpan timeSpan)
    {
        // The checks read single components, not totals, so a negative span or one under a second
        // returns the empty string.
        if (timeSpan.Days > 0) {
            // Rounding up to a half unit and then reading whole units rounds to nearest, with
            // exact halves going down. 1d 13h becomes 48h and shows "2d"; 1d 6h becomes 36h and
            // shows "1d".
            return string.Format("{0}d", timeSpan.RoundTo(TimeSpan.FromDays(0.5)).Days);
        }

        if (timeSpan.Hours > 0) {
            // 2h 40m rounds up to 3h and shows "3h"; 2h 10m rounds to 2h 30m and shows "2h".
            return string.Format("{0}h", (long)timeSpan.RoundTo(TimeSpan.FromHours(0.5)).TotalHours);
        }

        if (timeSpan.Minutes > 0) {
            return string.Format("{0}m", (long)timeSpan.RoundTo(TimeSpan.FromMinutes(0.5)).TotalMinutes);
        }

        if (timeSpan.Seconds > 0) {
            // Seconds are not rounded; milliseconds are dropped.
            return string.Format("{0}s", timeSpan.Seconds);
        }

        return string.Empty;
    }
}
