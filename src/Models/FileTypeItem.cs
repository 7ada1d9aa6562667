using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace WebAxsW.Models
{
	/// <summary>
	/// ファイラーで扱う 1 種類のファイルタイプ情報を格納するクラスです。
	/// </summary>
	public class FileTypeItem
	{
		/// <summary>
		/// ファイル種別を示す通し番号列挙型です。
		/// </summary>
		public enum FileTypeId
		{
			/// <summary>
			/// ファイラーのなかでフォルダとして扱われるもの
			/// </summary>
			Folder = 1,

			/// <summary>
			/// ファイラーのなかでファイルとして扱われ、
			/// かつ、対応するビューアが存在しないもの
			/// </summary>
			Other = 2,

			/// <summary>
			/// 画像ファイルで、ファイラーのなかでファイルとして扱われ、
			/// かつ、対応するビューアが存在するもの
			/// </summary>
			Picture = 3,

			/// <summary>
			/// 動画ファイルで、ファイラーのなかでファイルとして扱われ、
			/// かつ、対応するビューアが存在するもの
			/// </summary>
			Video = 4,

			/// <summary>
			/// 音楽ファイルで、ファイラーのなかでファイルとして扱われ、
			/// かつ、対応するビューアが存在するもの
			/// </summary>
			Music = 5,

			/// <summary>
			/// Word文書ファイルで、ファイラーのなかでファイルとして扱われ、
			/// かつ、対応するビューアが存在するもの
			/// </summary>
			Document = 6,

			/// <summary>
			/// Excel文書ファイルで、ファイラーのなかでファイルとして扱われ、
			/// かつ、対応するビューアが存在するもの
			/// </summary>
			Spreadsheet = 7,

			/// <summary>
			/// Powerpoint文書ファイルで、ファイラーのなかでファイルとして扱われ、
			/// かつ、対応するビューアが存在するもの
			/// </summary>
			Presentation = 8,

			/// <summary>
			/// PDF文書ファイルで、ファイラーのなかでファイルとして扱われ、
			/// かつ、対応するビューアが存在するもの
			/// </summary>
			Pdf = 9,

			/// <summary>
			/// 書式なしテキストファイルで、ファイラーのなかでファイルとして扱われ、
			/// かつ、対応するビューアが存在するもの
			/// </summary>
			TextPlain = 10,

			/// <summary>
			/// RTFファイルで、ファイラーのなかでファイルとして扱われ、
			/// かつ、対応するビューアが存在するもの
			/// </summary>
			Rtf = 11,

			/// <summary>
			/// HTMLファイルで、ファイラーのなかでファイルとして扱われ、
			/// かつ、対応するビューアが存在するもの
			/// </summary>
			Html = 12,

			/// <summary>
			/// アーカイブファイルで、ファイラーのなかでファイルとして扱われ、
			/// かつ、対応するビューアが存在するもの
			/// </summary>
			Archive = 13
		}
		
		/// <summary>
		/// ファイルタイプのIDを取得または設定します。
		/// </summary>
		public FileTypeItem.FileTypeId Id { get; set; }

		/// <summary>
		/// ファイルタイプの名称を取得または設定します。
		/// </summary>
		public string Caption { get; set; }

		private string _url;

		/// <summary>
		/// ファイルタイプのアイコンへの相対パスを取得または設定します。(nullに設定する・・・等の歪なことをしないでください！　ランタイムエラーで止まります)
		/// </summary>
		public string Url
		{
			get { return _url; }
			set
			{
				if (_url != value)
				{
					_url = value;
					_icon = new BitmapImage(new Uri(_url, UriKind.Relative));					
				}
			}
		}

		private BitmapImage _icon;	// BitmapImage もバインドの評価対象だよ・・・

		/// <summary>
		/// ファイルタイプのアイコンイメージを Url 属性から解決して返します。
		/// </summary>
		public BitmapImage Icon	// BitmapImage もバインドの評価対象だよ・・・
		{
			get { return _icon; }
		}

		private List<string> _extensions = new List<string>();

		/// <summary>
		/// ファイルタイプに該当する拡張子のリストを取得します。
		/// </summary>
		public List<string> Extensions
		{
			get { return _extensions; }
		}
	}
}
