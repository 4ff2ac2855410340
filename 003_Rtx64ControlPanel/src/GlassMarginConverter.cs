/*
 * Converts between strings and GlassMargin so margins can be written as text in markup or
 * designers. A string is split into four integers in left, top, right, bottom order. A malformed
 * string produces a default GlassMargin rather than throwing. Unsupported source or destination
 * types produce null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Rtx64ControlPanel
{
    public class GlassMarginConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return (sourceType == typeof(string) || sourceType == typeof(GlassMargin));
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return (destinationType == typeof(string) || destinationType == typeof(GlassMargin));
        }

        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is GlassMargin)
                return value;

            if (value is string)
                return StringToGlassMargin(value as string);

            // Any other input type yields null instead of throwing NotSupportedException.
            return null;
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (value is string && destinationType == typeof(string))
                return value as string;

            if (value is GlassMargin && destinationType == typeof(GlassMargin))
                return value as GlassMargin;

            if (value is GlassMargin && destinationType == typeof(string))
                return value.ToString();

            if (value is string && destinationType == typeof(GlassMargin))
                return ConvertFrom(context, culture, value);

            // Unsupported value and destination pairs return null.
            return null;
        }

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // propertyValues is ignored, so every created instance is the default margin.
            return new GlassMargin();
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        private static GlassMargin StringToGlassMargin(string inputstring)
        {
            // Commas and spaces both separate values, and empty entries are dropped, so "0, 30, 0,
            // 0" and "0,,30 0 0" both give four parts.
            string[] parts = inputstring.Split(new string[] { ",", " " }, StringSplitOptions.RemoveEmptyEntries);

            // Too few or too many values, such as "1,2,3", fall back to the default margin instead
            // of raising an error.
            if (parts.Length != 4)
                return new GlassMargin();

            int[] values = new int[4];
            bool valuesOK = true;
            // Parsing stops at the first failure; for "1,2,x,4", i reaches 2, TryParse fails, and
            // the loop ends with valuesOK false.
            for (int i = 0; valuesOK && (i < parts.Length) && (i < 4); i++)
                valuesOK = int.TryParse(parts[i], out values[i]);

            if (!valuesOK)
                return new GlassMargin();

            return new GlassMargin(values[0], values[1], values[2], values[3]);
        }
    }
}
