/*
 * Static helpers: comma splitting, random integers from one shared System.Random, recursive layer
 * setting and first-letter capitalizing.
 */
using UnityEngine;

public static class Utils
{
    private static System.Random sRandom = new System.Random();

    public static string[] SplitArg(string arg)
    {
        return arg.Split(',');
    }

    // min inclusive, max exclusive
    public static int RandomNumber(int min, int max)
    {
        // RandomNumber(1, 7) gives 1 to 6. Next throws ArgumentOutOfRangeException when min is
        // greater than max.
        return sRandom.Next(min, max);
    }

    public static void SetLayerRecursively(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
        {
            SetLayerRecursively(child.gameObject, layer);
        }
    }

    public static string NormName(string name)
    {
        // "hELLO" becomes "Hello", and an empty string is returned as is.
        return name.Length > 0 ? char.ToUpper(name[0]) + name.Substring(1).ToLower() : name;
    }
}
