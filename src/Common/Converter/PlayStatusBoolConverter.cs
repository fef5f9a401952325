/*
 * Turns a play status into a bool for XAML binding: true only when the value parses to
 * PlayStatus.Playing, false for null or any other status, and converting back is refused.
 */
using System;
using ZalteTec.Models.Enum;
using Windows.UI.Xaml.Data;

namespace ZalteTec.Common.Converter
{
    public class PlayStatusBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value == null)
            {
                return false;
            }
            PlayStatus status;
            // Parsing the value's text accepts either an enum value or its name as a string.
            Enum.TryParse(value.ToString(), out status);

            if (status == PlayStatus.Playing)
            {
                return true;
            }
            return false;
       
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotSupportedException();
        }
    }
}
