using System;
using System.Linq;
using System.Windows.Data;

namespace WebAxsW.Components
{
	/// <summary>
	/// Picture View 画面のスライドショー間隔を、設定ファイルに記録されている秒数と、ピッカーリストの整数型の添え字として相互変換します。
	/// </summary>
	public class IntervalTypeConverter : IValueConverter
	{
		/// <summary>
		/// 設定ファイルの秒単位整数値を同値のピッカーリストの添え字に変換します。該当なしの場合は 0 を返します。
		/// </summary>
		/// <param name="value">秒単位整数値を指定します。</param>
		/// <param name="targetType">型名は使いません。</param>
		/// <param name="parameter">パラメーターは使いません。</param>
		/// <param name="culture">カルチャは使いません。</param>
		/// <returns>ピッカーリストの添え字を返します。</returns>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// The value must be a boxed int, because the cast throws for any other type.
			int seconds = (int) value;

			var intervals = App.Model.Config .SettingInfo.SlideShowIntervals ;
			var q  = from m  in intervals  where  m==seconds  select m;
			if (q != null && q.Count() > 0)
			{
				// If the list holds the same seconds more than once, IndexOf returns the first
				// position; when no entry matches, the picker falls back to index 0.
				return intervals.IndexOf( q.First()); 
			}
			return 0;
		}

		/// <summary>
		/// ピッカーリストの添え字を設定ファイルの秒単位整数値に変換します。ピッカーリストの範囲外の場合は先頭の値を返します。
		/// </summary>
		/// <param name="value">添え字の整数値を指定します。</param>
		/// <param name="targetType">型名は使いません。</param>
		/// <param name="parameter">パラメーターは使いません。</param>
		/// <param name="culture">カルチャは使いません。</param>
		/// <returns>設定ファイルの秒単位整数値を返します。</returns>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			int index = (int)value;
			var intervals = App.Model.Config.SettingInfo.SlideShowIntervals;
			// Index 0 takes the else branch but yields the same first value; negative or too-large
			// indexes also fall back to it.
			if (index > 0 && index < intervals.Count ())
			{
				return intervals [index];
			}
			else
			{
				return intervals[0];	// 不正な値だったら先頭の値に。
			}
		}
	}
}
