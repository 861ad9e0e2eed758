/*
 * Shuffles an array in place by swapping each slot, from the last down, with a random slot at or
 * before it.
 */
using UnityEngine;

public static class ArrayExtensions
{
    /// <summary>
    /// Shuffles the array in place.
    /// </summary>
    public static void Randomize<T>(this T[] array)
    {
        for (int i = array.Length - 1; i > 0; i--)
        {
            // Integer Random.Range excludes its upper bound, so j is 0..i.
            int j = Random.Range(0, i + 1);
            T tmp = array[i];
            array[i] = array[j];
            array[j] = tmp;
        }
    }
}
