// Stand-in for SRF's SRFIListExtensions: a random element of a list, drawn with UnityEngine.Random.
using System;
using System.Collections.Generic;

namespace SRF
{
    public static class SRFIListExtensions
    {
        public static T Random<T>(this IList<T> list)
        {
            if (list.Count == 0) throw new IndexOutOfRangeException("List needs at least one entry to call Random()");
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        public static T RandomOrDefault<T>(this IList<T> list) => list.Count == 0 ? default : list.Random();
    }
}
