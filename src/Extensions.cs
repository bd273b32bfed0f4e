/*
 * Static helpers add short type conversions, array and string utilities, child lookup on
 * transforms and batch playback on Animation arrays. Each call stands alone with no shared state,
 * except that Shuffle draws from UnityEngine.Random and so follows whatever seed that holds.
 */
using UnityEngine;

/// <summary>
/// Small extension methods used across the game.
/// </summary>
public static class Extensions
{
    public static int ToInt(this bool value) => value ? 1 : 0;

    public static bool ToBool(this int value) => value != 0;

    public static float Abs(this float value) => Mathf.Abs(value);

    /// <summary>
    /// The last count children, in their order.
    /// </summary>
    public static Transform[] GetChildren(this Transform transform, int count)
    {
        var children = new Transform[count];
        // Children are taken from the end. With 5 children and count 2, first is 3, so the result
        // holds children 3 and 4. A count above childCount makes first negative, and GetChild then
        // fails.
        int first = transform.childCount - count;
        for (int i = 0; i < count; i++)
            children[i] = transform.GetChild(first + i);
        return children;
    }

    public static T[] SubArray<T>(this T[] array, int start, int length)
    {
        var result = new T[length];
        System.Array.Copy(array, start, result, 0, length);
        return result;
    }

    /// <summary>
    /// Shuffles in place with UnityEngine.Random.
    /// </summary>
    public static void Shuffle<T>(this T[] array)
    {
        for (int i = array.Length - 1; i > 0; i--)
        {
            // The int overload of Random.Range excludes its maximum, so i + 1 lets an element stay
            // where it is, which every order needs in order to be equally likely.
            int j = Random.Range(0, i + 1);
            (array[i], array[j]) = (array[j], array[i]);
        }
    }

    public static string ReplaceAt(this string text, int index, char character)
    {
        // Strings cannot be changed, so a copy is edited and a new string is returned; an index
        // outside the text throws.
        char[] characters = text.ToCharArray();
        characters[index] = character;
        return new string(characters);
    }

    public static Vector3 ToVector3(this Vector2Int vector) => new Vector3(vector.x, vector.y);

    /// <summary>
    /// Rounded to the nearest whole cell, as Map.IsEmpty rounds.
    /// </summary>
    public static Vector2Int ToVector2Int(this Vector3 vector) => new Vector2Int(Mathf.RoundToInt(vector.x), Mathf.RoundToInt(vector.y));

    public static void Play(this Animation[] animations)
    {
        foreach (var animation in animations)
            animation.Play();
    }

    public static void Play(this Animation[] animations, string name)
    {
        foreach (var animation in animations)
            animation.Play(name);
    }

    public static void PlayQueued(this Animation[] animations, string name)
    {
        foreach (var animation in animations)
            animation.PlayQueued(name);
    }
}
