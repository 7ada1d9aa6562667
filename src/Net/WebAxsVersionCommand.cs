using System;

namespace WebAxsW.Net
{
	/// <summary>
	/// WebAXS サーバー のバージョンを取得するコマンドです。
	/// </summary>
	public class WebAxsVersionCommand : WebAxsCommandBase
	{
		/// <summary>
		/// WebAxsVersionCommand のインスタンスを初期化します。
		/// </summary>
		public WebAxsVersionCommand()
			: base()
		{
			Type = RequestType.DownloadString;
			Method = "GET";
		}

		/// <summary>
		/// このコマンドの通信を開始します。
		/// </summary>
		public override void Execute()
		{
			// The base setup runs before the version URI is built.
			base.Execute();

			// S_V
			BaseUri = MakeUri(AccessUrl, "version", null);

			BeginRequest();
		}
	}
}
