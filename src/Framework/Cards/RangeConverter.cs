/*
 * Lets TypeDescriptor turn strings into Range through its string constructor, while other source
 * types go to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

public class RangeConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        // A non-string value goes to the base converter, which throws NotSupportedException.
        return value is string ? new Range((string)value) : base.ConvertFrom(context, culture, value);
    }
}
