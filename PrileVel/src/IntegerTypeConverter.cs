/*
 * Lets TypeDescriptor-based code turn a string into an Integer by passing the string to Integer's
 * string constructor; no other source type is accepted.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace PrileVel
{
    public class IntegerTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(
                    ITypeDescriptorContext context, Type t)
        {
            return (t == typeof(string));
        }

        // Converts from the string to an Integer.
        public override object ConvertFrom(ITypeDescriptorContext context,
            CultureInfo culture, object val)
        {
            return new Integer((String)val);
        }
    }
}
