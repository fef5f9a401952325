/*
 * Converts a bound artist name for display, replacing a missing or blank name with fixed
 * placeholder text; the conversion is one-way.
 */
using System;
using Windows.UI.Xaml.Data;

namespace ZalteTec.Common.Converter
{
    public class DefaultArtistNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Convert.ToString turns null into an empty string, so null, "" and "  " all get the
            // placeholder.
            if (string.IsNullOrWhiteSpace(System.Convert.ToString(value)))
            {
                return "未知";
            }

            // The original object is returned as-is, not its string form.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
