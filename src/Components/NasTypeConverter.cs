/*
 * Converts between a NAS type Id and its position in the configured NAS type collection. Convert
 * maps an Id to the index of its first match, or 0 when none matches. ConvertBack maps an index
 * back to that item's Id.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using WebAxsW.Models;

namespace WebAxsW.Components
{
    public class NasTypeConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            int nasTypeId = (int)value;

            NasTypeList.ItemCollection items = App.Model.Config.NasTypeList.Collection;
            IEnumerable<NasTypeItem> q =
                from t in items
                where t.Id == nasTypeId
                select t;

            if (q != null && q.Count() > 0)
            {
                return items.IndexOf(q.First());
            }

            return 0;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            int index = (int)value;

            NasTypeList.ItemCollection items = App.Model.Config.NasTypeList.Collection;
            // Index 0 and any out-of-range index, such as -1, return the first item's Id.
            if (index > 0 && index < items.Count())
            {
                return items[index].Id;
            }

            return items[0].Id;
        }
    }
}
