/*
 * Formats a bound number as percent text with two decimals, treating the value as already scaled
 * to percent.
 */
using System;
using System.Globalization;
using Windows.UI.Xaml.Data;

namespace ZalteTec.Common.Converter
{
    public class DoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, String language)
        {
            if (value == null)
            {
                // A null value yields "0" with no percent sign.
                return "0";
            }
            else
            {

                // The value is not multiplied by 100; for example, 12.345 is formatted with F2 in
                // the current culture as "12.35%", and 0.5 becomes "0.50%".
                double d = System.Convert.ToDouble(value);
                NumberFormatInfo percentForamt = new NumberFormatInfo();
                percentForamt.PercentDecimalDigits = 2;
                percentForamt.PercentPositivePattern = 1;
                return string.Format("{0:F2}%", d);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
