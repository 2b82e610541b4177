/*
 * Yields the whole sequence the given number of times, enumerating the source once per pass; zero
 * or negative yields nothing.
 */
using System.Collections;
using System.Collections.Generic;

public static class EnumerableExtensions
{
    public static IEnumerable<T> RepeatSequence<T>(this IEnumerable<T> sequence, int times)
    {
        for (int i = 0; i < times; i++)
        {
            foreach (var item in sequence)
            {
                yield return item;
            }
        }
    }
}
