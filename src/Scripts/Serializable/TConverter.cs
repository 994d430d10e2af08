/*
 * Parses a string into T with T's TypeDescriptor converter under the invariant culture and casts
 * the result.
 */
using System.ComponentModel;

public static class TConverter
{
    public static T ChangeType<T>(string value)
    {
        return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
    }
}
