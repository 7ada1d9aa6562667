/*
 * Sends one asynchronous HTTP request built from the public settings and records its outcome in
 * result properties that a RequestCompleted handler reads. Execute only clears the previous
 * results; sending starts when a derived class calls BeginRequest, which builds the query or form
 * body, lets SetupRequest adjust the request and starts the asynchronous calls. The outcome of
 * those calls, whether success, HTTP error status, transport exception, timeout or abort, passes
 * through EndRequest. EndRequest fills the result properties and then raises RequestCompleted on a
 * thread-pool thread. The field holding the request in flight is shared with Abort and is cleared
 * on completion or by Completed. Static helpers percent-encode data and paths for URIs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

#pragma warning disable SYSLIB0014

namespace WebAxsW.Net
{
	/// <summary>
	/// 非同期HTTP通信を行う基本クラスです。
	/// </summary>
	public class HttpWebClientBase
	{
		/// <summary>
		/// 要求の種類です。
		/// </summary>
		public enum RequestType
		{
			/// <summary>
			/// 本文を文字列で取得します。
			/// </summary>
			DownloadString,

			/// <summary>
			/// 本文をストリームに取得します。
			/// </summary>
			DownloadStream,

			/// <summary>
			/// ヘッダーのみ取得します。
			/// </summary>
			HeadersOnly
		}

		/// <summary>
		/// 通信中の要求
		/// </summary>
		private HttpWebRequest _request;

		/// <summary>
		/// HTTPリクエストが終了したとき（エラー・中止・タイムアウトを含む）に、ワーカースレッドで発生します。
		/// </summary>
		public event EventHandler RequestCompleted;

		/// <summary>
		/// 要求の種類を取得または設定します。
		/// </summary>
		public RequestType Type { get; set; }

		/// <summary>
		/// HTTPメソッド（GET/POST/HEAD）を取得または設定します。
		/// </summary>
		public string Method { get; set; }

		/// <summary>
		/// 要求先のURIを取得または設定します。
		/// </summary>
		public Uri BaseUri { get; set; }

		/// <summary>
		/// エスケープ済みの要求パラメータを取得または設定します。POST は本文、それ以外はクエリで送ります。
		/// </summary>
		public KeyValuePair<string, string>[] RequestParams { get; set; }

		/// <summary>
		/// User-Agent を取得または設定します。
		/// </summary>
		public string UserAgent { get; set; }

		/// <summary>
		/// タイムアウト（秒）を取得または設定します。0 以下は既定値です。
		/// </summary>
		public int Timeout { get; set; }

		/// <summary>
		/// 要求に使用する CookieContainer を取得または設定します。
		/// </summary>
		public CookieContainer CookieContainer { get; set; }

		/// <summary>
		/// 応答の Cookie を取得します。
		/// </summary>
		public CookieCollection Cookies { get; private set; }

		/// <summary>
		/// 呼び出し元のパラメータを取得または設定します。
		/// </summary>
		public object Param { get; set; }

		/// <summary>
		/// 要求が成功したかどうかを示す値を取得します。
		/// </summary>
		public bool Succeeded { get; protected set; }

		/// <summary>
		/// 本文の保存先ストリームを取得または設定します。完了時には先頭に戻されます。
		/// </summary>
		public Stream DownloadStream { get; set; }

		/// <summary>
		/// 本文の文字列を取得します。HTTPエラーの場合はエラー本文です。
		/// </summary>
		public string DownloadString { get; private set; }

		/// <summary>
		/// HTTP応答を受信したかどうかを示す値を取得します。
		/// </summary>
		public bool HasResponse { get; private set; }

		/// <summary>
		/// 要求したURIを取得します。
		/// </summary>
		public Uri RequestUri { get; private set; }

		/// <summary>
		/// 応答のURI（リダイレクト後）を取得します。
		/// </summary>
		public Uri ResponseUri { get; private set; }

		/// <summary>
		/// HTTPエラーステータスが返されたかどうかを示す値を取得します。
		/// </summary>
		public bool HasStatus { get; private set; }

		/// <summary>
		/// HTTP応答なしで例外終了したかどうかを示す値を取得します。
		/// </summary>
		public bool HasExceptionStatus { get; private set; }

		/// <summary>
		/// 例外終了したときの状態を取得します。
		/// </summary>
		public WebExceptionStatus ExceptionStatus { get; private set; }

		/// <summary>
		/// ユーザーにより中止されたかどうかを示す値を取得します。
		/// </summary>
		public bool Canceled { get; private set; }

		/// <summary>
		/// タイムアウトしたかどうかを示す値を取得します。
		/// </summary>
		public bool TimedOut { get; private set; }

		/// <summary>
		/// 非同期HTTPリクエストの実行を開始します。派生クラスは最初に呼び出します。
		/// </summary>
		public virtual void Execute()
		{
			// One instance can be executed again, so every result of the previous request is
			// cleared here; nothing is sent until BeginRequest is called.
			Succeeded = false;
			DownloadString = null;
			HasResponse = false;
			RequestUri = null;
			ResponseUri = null;
			HasStatus = false;
			HasExceptionStatus = false;
			ExceptionStatus = WebExceptionStatus.Success;
			Canceled = false;
			TimedOut = false;
			Cookies = null;
		}

		/// <summary>
		/// 要求を送信します。
		/// </summary>
		protected void BeginRequest()
		{
			// Joins the pairs as given into key=value&key=value, so keys and values must already
			// be escaped: {a=1},{b=x%20y} gives a=1&b=x%20y. Null RequestParams leaves data null,
			// which sends no query and no body content.
			string data = null;
			if (RequestParams != null)
			{
				var pairs = new List<string>();
				foreach (KeyValuePair<string, string> param in RequestParams)
				{
					pairs.Add(param.Key + "=" + param.Value);
				}
				data = string.Join("&", pairs);
			}

			bool isPost = (Method == "POST");
			RequestUri = (isPost || data == null) ? BaseUri : new Uri(BaseUri.AbsoluteUri + "?" + data);

			var request = (HttpWebRequest)WebRequest.Create(RequestUri);
			request.Method = Method;
			request.UserAgent = UserAgent;
			request.CookieContainer = CookieContainer;
			request.AllowReadStreamBuffering = true;
			if (Timeout > 0)
			{
				// Timeout is in seconds and the request takes milliseconds, so 30 becomes 30000;
				// zero or less leaves the HttpWebRequest default in place.
				request.Timeout = Timeout * 1000;
			}
			// The hook runs after the common settings and before sending, so an override can
			// change or add to them; WebAxsCommandBase uses it to add the session Cookie header.
			SetupRequest(request);
			// Stored only once the request is fully set up, so Abort can reach it from another
			// thread until EndRequest or Completed clears it.
			_request = request;

			if (isPost)
			{
				request.ContentType = "application/x-www-form-urlencoded";
				// The form body is written in the request-stream callback, and the response is
				// requested from there; null data sends an empty body. A failure here is rethrown
				// inside the lambda given to EndRequest, so it is classified and reported through
				// the same path as a failure to get the response.
				request.BeginGetRequestStream(ar =>
				{
					try
					{
						using (Stream stream = request.EndGetRequestStream(ar))
						{
							byte[] body = Encoding.UTF8.GetBytes(data ?? "");
							stream.Write(body, 0, body.Length);
						}
						request.BeginGetResponse(ResponseCallback, request);
					}
					catch (Exception e)
					{
						EndRequest(() => { throw e; });
					}
				}, null);
			}
			else
			{
				// Passing the request as the state lets ResponseCallback end the call on this same
				// request without reading _request, which may already be cleared.
				request.BeginGetResponse(ResponseCallback, request);
			}
		}

		/// <summary>
		/// 要求を作成したときに呼び出されます。
		/// </summary>
		/// <param name="request">送信前の要求</param>
		protected virtual void SetupRequest(HttpWebRequest request)
		{
		}

		/// <summary>
		/// 通信中の要求を中止します。RequestCompleted は後からワーカースレッドで発生します。
		/// </summary>
		/// <param name="isCancel">ユーザーキャンセルの場合はtrue、それ以外はfalse</param>
		public void Abort(bool isCancel)
		{
			// Read once into a local because EndRequest on a worker thread can set the field to
			// null between the check and the call.
			HttpWebRequest request = _request;
			if (request != null)
			{
				// Set before aborting so the flag is in place when RequestCompleted fires; it is
				// what tells a user cancel (true) from other aborts such as Dispose (false).
				Canceled = isCancel;
				request.Abort();
			}
		}

		/// <summary>
		/// 要求を終了済みにします。以降の Abort は何もしません。
		/// </summary>
		public void Completed()
		{
			_request = null;
		}

		private void ResponseCallback(IAsyncResult ar)
		{
			EndRequest(() => ((HttpWebRequest)ar.AsyncState).EndGetResponse(ar));
		}

		private void EndRequest(Func<WebResponse> getResponse)
		{
			HttpWebResponse response = null;
			try
			{
				try
				{
					// A WebException carrying a response is an HTTP error status such as 404, and
					// its body is still read below. One without a response, as with a failed name
					// lookup or a timeout, leaves response null, so only the exception fields are
					// set. Any other exception goes to the outer catch with the status flags left
					// as Execute cleared them.
					response = (HttpWebResponse)getResponse();
				}
				catch (WebException e)
				{
					response = e.Response as HttpWebResponse;
					HasStatus = (response != null);
					HasExceptionStatus = (response == null);
					ExceptionStatus = e.Status;
					TimedOut = (e.Status == WebExceptionStatus.Timeout);
				}
				if (response != null)
				{
					HasResponse = true;
					ResponseUri = response.ResponseUri;
					Cookies = response.Cookies;
					using (Stream stream = response.GetResponseStream())
					{
						// An error body is always read as text whatever Type says; HeadersOnly
						// reads nothing. The stream type needs DownloadStream set, or CopyTo
						// throws and the outer catch leaves Succeeded false.
						if (HasStatus || Type == RequestType.DownloadString)
						{
							// Decoded as UTF-8 whatever charset the response declares.
							DownloadString = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
						}
						else if (Type == RequestType.DownloadStream)
						{
							stream.CopyTo(DownloadStream);
							DownloadStream.Position = 0;
						}
					}
					// Reached only after the body was read, so a failure while reading leaves
					// Succeeded false; an HTTP error status gives false with HasResponse true.
					Succeeded = !HasStatus;
				}
			}
			catch (Exception)
			{
				// 応答の読み込み失敗
				Succeeded = false;
			}
			finally
			{
				if (response != null)
				{
					response.Close();
				}
				// Clearing here makes a later Abort do nothing.
				_request = null;
				// RequestCompleted runs on a thread-pool thread after the response is closed, not
				// on the callback's thread. The handler list is copied first, so an unsubscribe
				// between the null check and the call cannot make it fail.
				ThreadPool.QueueUserWorkItem(state =>
				{
					EventHandler eh = RequestCompleted;
					if (eh != null)
					{
						eh(this, EventArgs.Empty);
					}
				});
			}
		}

		/// <summary>
		/// 文字列を UTF-8 でパーセントエンコードします。
		/// </summary>
		/// <param name="data">対象の文字列</param>
		/// <param name="isEscaped">エスケープ済みの部分を含む場合（Uri.ToString() の結果など）はtrue。先にアンエスケープして二重エスケープを防ぎます。</param>
		/// <returns>エスケープした文字列</returns>
		public static string EscapeData(string data, bool isEscaped)
		{
			// With isEscaped, "a%20b" is first unescaped to "a b" and comes back as "a%20b";
			// without it the percent sign itself is escaped, giving "a%2520b".
			return Uri.EscapeDataString(isEscaped ? Uri.UnescapeDataString(data) : data);
		}

		/// <summary>
		/// パスを区切り（/）ごとにエスケープします。
		/// </summary>
		/// <param name="path">パス</param>
		/// <returns>エスケープしたパス</returns>
		public static string EscapePath(string path)
		{
			// Slashes are escaped like other characters and then put back: "/dir/a b" becomes
			// "%2Fdir%2Fa%20b" and then "/dir/a%20b".
			return EscapeData(path, false).Replace("%2F", "/");
		}

		/// <summary>
		/// エスケープしたパスを元に戻します。
		/// </summary>
		/// <param name="path">エスケープしたパス</param>
		/// <returns>パス</returns>
		public static string UnescapePath(string path)
		{
			// Decodes every escape in one pass, so an escaped slash inside a segment also turns
			// into a plain slash.
			return Uri.UnescapeDataString(path);
		}
	}
}
