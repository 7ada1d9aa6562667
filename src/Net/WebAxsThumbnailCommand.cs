using System;

namespace WebAxsW.Net
{
	/// <summary>
	/// サムネール画像の作成を要求するコマンドです。
	/// </summary>
	public class WebAxsThumbnailCommand : WebAxsCommandBase
	{
		/// <summary>
		/// Small サイズのサムネール画像
		/// </summary>
		public const string THUMBSIZE_S = "S";

		/// <summary>
		/// Medium サイズのサムネール画像
		/// </summary>
		public const string THUMBSIZE_M = "M";

		/// <summary>
		/// Large サイズのサムネール画像
		/// </summary>
		public const string THUMBSIZE_L = "L";

		/// <summary>
		/// LargeLarge サイズのサムネール画像
		/// </summary>
		public const string THUMBSIZE_LL = "LL";

		/// <summary>
		/// 3Large サイズのサムネール画像
		/// </summary>
		public const string THUMBSIZE_3L = "3L";

		/// <summary>
		/// 4Large サイズのサムネール画像
		/// </summary>
		public const string THUMBSIZE_4L = "4L";

		/// <summary>
		/// サムネール画像の作成対象のファイルパスを取得または設定します。
		/// </summary>
		public string Path { get; set; }	// サーバーに渡す前に UTF-8 バイナリにしておくこと

		/// <summary>
		/// サムネール画像の大きさを取得または設定します。
		/// THUMBSIZE_S/THUMBSIZE_M/THUMBSIZE_L/THUMBSIZE_LL/THUMBSIZE_3L/THUMBSIZE_4L のいずれかを使用してください。
		/// </summary>
		public string ThumbnailSize { get; set; }

		/// <summary>
		/// サムネール画像がキャッシュされていない場合は UserAgent のデフォルト（規定値）を返すかを示す値を取得または設定します。true の場合は、デフォルトの画像は返さずに画像の作成が終わったあと返します。
		/// </summary>
		public bool NonBlocking { get; set; }

		/// <summary>
		/// WebAxsThumbnailCommand のインスタンスを初期化します。
		/// </summary>
		public WebAxsThumbnailCommand()
			:base()
		{
			Type = RequestType.DownloadStream;
			Method = "GET";
		}

		/// <summary>
		/// このコマンドの通信を開始します。
		/// </summary>
		public override void Execute()
		{
			base.Execute();

			// S_TH
			BaseUri = MakeUri(AccessUrl, "thumbnail", EscapePath(Path));

			RequestParams = new System.Collections.Generic.KeyValuePair<string, string>[2];
			RequestParams[0] = new System.Collections.Generic.KeyValuePair<string, string>("size", ThumbnailSize);
			RequestParams[1] = new System.Collections.Generic.KeyValuePair<string, string>("nonblocking", (NonBlocking) ? "1" : "0");

			BeginRequest();
		}
	}
}
