using System;
using System.Net;

#pragma warning disable SYSLIB0014

namespace WebAxsW.Net
{
	/// <summary>
	/// WebAxs コマンドの基本クラスです。
	/// </summary>
	public class WebAxsCommandBase : HttpWebClientBase, IDisposable
	{
		/// <summary>
		/// アクセス先のURLを取得または設定します。
		/// </summary>
		public string AccessUrl { get; set; }

		/// <summary>
		/// セッション Cookie（webaxs_session）を取得または設定します。未ログインは null です。
		/// </summary>
		public Cookie Cookie { get; set; }

		/// <summary>
		/// WebAxs コマンドのURIを作成します。
		/// </summary>
		/// <param name="accessUrl">アクセス先のURL</param>
		/// <param name="command">コマンド名</param>
		/// <param name="path">エスケープ済みのパス（/ から始まる）または null</param>
		/// <returns>accessUrl/rpc/command/path</returns>
		public static Uri MakeUri(string accessUrl, string command, string path)
		{
			return new Uri(accessUrl.TrimEnd('/') + "/rpc/" + command + path);
		}

		/// <summary>
		/// セッション Cookie を要求に付けます。
		/// </summary>
		/// <param name="request">送信前の要求</param>
		protected override void SetupRequest(HttpWebRequest request)
		{
			if (Cookie != null)
			{
				request.Headers[HttpRequestHeader.Cookie] = Cookie.Name + "=" + Cookie.Value;
			}
		}

		/// <summary>
		/// 通信中の要求を中止します。呼び出し元が設定した DownloadStream は閉じません。
		/// </summary>
		public void Dispose()
		{
			Abort(false);
		}
	}
}
