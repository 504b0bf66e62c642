using System;

public static class ArrayExtensions
{
    /// <summary>
    /// The index of the first element that matches, or -1.
    /// </summary>
    public static int FindIndex<T>(this T[] array, Predicate<T> match)
    {
        return Array.FindIndex(array, match);
    }
}
