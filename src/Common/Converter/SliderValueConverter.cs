/*
 * Supplies slider display text by returning the current text of an assigned Run and ignoring the
 * bound value.
 */
using System;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Documents;

namespace ZalteTec.Common.Converter
{
    public class SliderValueConverter : IValueConverter
    {
        public double Duraton;

        public Run TimeText;

        public object Convert(object value, Type targetType, object parameter, String language)
        {
            if (TimeText != null)
            {
                // The bound value is not used; the result is whatever text the Run holds at the
                // moment of conversion.
                return TimeText.Text;
            }
            // When no Run has been assigned, a zero time is shown instead.
            return "00:00";
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}
