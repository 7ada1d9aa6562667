/*
 * Maps a file size limit to a position in the configured FileSizeLimits list and back, reading the
 * list from the app model on every call. A listed value maps to its own index, -1 maps to one past
 * the last entry, and anything else maps to 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using WebAxsW.Models;

namespace WebAxsW.Components
{
    public class LimitTypeConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            int size = (int)value;

            List<int> limits = App.Model.Config.SettingInfo.FileSizeLimits;
            IEnumerable<int>  q =
                from t in limits
                where t == size
                select t;

            // With limits [10, 20, 50], size 20 gives 1 and size -1 gives 3. ConvertBack turns
            // index 3 back into -1, and turns index 0 or any out-of-range index into 10.
            if (q != null && q.Count() > 0)
            {
                return limits.IndexOf(q.First());
            }

            if (size == -1)
            {
                return limits.Count();
            }

            return 0;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            int index = (int)value;

            List<int> limits = App.Model.Config.SettingInfo.FileSizeLimits;
            if (index > 0 && index < limits.Count())
            {
                return limits[index];
            }

            if (index == limits.Count())
            {
                return -1;
            }

            return limits[0];
        }
    }
}
