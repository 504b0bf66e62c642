/*
 * Rounds a time span up to the next whole multiple of a step, computing in minutes.
 */
using System;

public static class TimeSpanExtensions
{
    public static TimeSpan RoundTo(this TimeSpan timeSpan, TimeSpan roundTo) {
        var roundToMinutes = roundTo.TotalMinutes;
        return TimeSpan.FromMinutes(roundToMinutes * Math.Ceiling(timeSpan.TotalMinutes / roundToMinutes));
    }

}
