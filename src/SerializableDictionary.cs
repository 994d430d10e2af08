/*
 * Adds nothing to Dictionary except the Serializable attribute and its constructors; the protected
 * one lets a serializer rebuild the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

[Serializable()]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
    public SerializableDictionary()
    {
    }

    public SerializableDictionary(IDictionary<TKey, TValue> dictionary)
        : base(dictionary)
    {
    }

    /// <summary>
    /// Dictionary implements ISerializable, so a derived type needs this constructor to be
    /// deserialized. It passes the stored entries on to the base.
    /// </summary>
    protected SerializableDictionary(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }
}
