/*
 * Turns a bound bool into the localized on or off label for display. The conversion is one-way
 * only: ConvertBack always throws, so a two-way binding cannot write a label back to the bool.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Data;
using WebAxsW.Resources;

namespace WebAxsW.Components
{
    public class ToggleSwitchConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws for a null or non-bool value, such as an unset nullable
            // source.
            bool switchValue = (bool)value;
            if (switchValue == true)
            {
                return AppResources.CONTENT_ON;
            }
            else
            {
               return AppResources.CONTENT_OFF;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
