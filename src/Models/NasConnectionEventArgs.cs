using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using WebAxsW.ViewModels;

namespace WebAxsW.Models
{
		/// <summary>
		/// WebAXS接続イベントのイベント データを提供します。
		/// </summary>
		public class NasConnectionEventArgs : EventArgs
		{
				/// <summary>
				/// 接続に成功したかどうかを示す値を取得または設定します。
				/// </summary>
				public bool Succeeded { get; set; }
				
				/// <summary>
				/// テキストデータを取得または設定します。
				/// </summary>
				public string Text { get; set; }
				
				/// <summary>
				///  フォルダ情報を取得または設定します。
				/// </summary>
				public FileInfoListViewModel FileInfoList { get; set; }
				
				/// <summary>
				/// 共有リンクファイル情報を取得または設定します。
				/// </summary>
				public FileInfoItemViewModel FileInfoItem { get; set; }
				
				/// <summary>
				/// NasConnectionEventArgs クラスの新しいインスタンスを初期化します。
				/// </summary>
				/// <param name="succeeded">接続に成功したかどうかを示す値</param>
				public NasConnectionEventArgs(bool succeeded)
				{
						Succeeded = succeeded;
				}
		}
}
