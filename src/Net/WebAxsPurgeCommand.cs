using System;

namespace WebAxsW.Net
{
	/// <summary>
	/// WebAXS 内部の各キャッシュのパージを要求するコマンドです。
	/// </summary>
	public class WebAxsPurgeCommand : WebAxsCommandBase
	{
		/// <summary>
		/// サムネール画像のパージを要求します。
		/// </summary>
		public const string TARGETTYPE_THUMBNAIL = "thumbnail";

		/// <summary>
		/// 下位フォルダのキャッシュクリアを要求します。
		/// </summary>
		public const string TARGETTYPE_DIRCONFIG = "dir_config";

		/// <summary>
		/// パージ対象のパスを取得または設定します。
		/// </summary>
		public string Path { get; set; }	// サーバーに渡す前に UTF-8 バイナリにしておくこと

		/// <summary>
		/// パージ対象の種別を取得または設定します。
		/// </summary>
		public string TargetType { get; set; }

		/// <summary>
		/// WebAxsPurgeCommand のインスタンスを初期化します。
		/// </summary>
		public WebAxsPurgeCommand()
			:base()
		{
			Type = RequestType.DownloadString;
			Method = "POST";
		}

		/// <summary>
		/// このコマンドの通信を開始します。
		/// </summary>
		public override void Execute()
		{
			base.Execute();

			BaseUri = MakeUri(AccessUrl, "purge", EscapePath(Path));

			RequestParams = new System.Collections.Generic.KeyValuePair<string, string>[1];
			RequestParams[0] = new System.Collections.Generic.KeyValuePair<string, string>("type", TargetType);

			BeginRequest();
		}
	}
}
