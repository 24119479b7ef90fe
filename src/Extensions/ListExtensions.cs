/*
 * Adds an in-place Fisher–Yates shuffle to any IList, drawing swap indices from Unity's random
 * generator.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Extensions
{
    public static class ListExtensions
    {
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = 0; i < list.Count - 1; i++)
            {
                // The integer Random.Range excludes its upper bound, so j falls in i..Count-1 and
                // an element may stay where it is; lists of zero or one items skip the loop.
                int j = Random.Range(i, list.Count);
                T temp = list[i];
                list[i] = list[j];
                list[j] = temp;
            }
        }
    }
}
