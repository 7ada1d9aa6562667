/*
 * Command base for JSON responses that downloads into a stream and supplies its own in-memory
 * buffer when the caller has set none. Execute runs the base execution, resets IsParseError, then
 * creates that buffer if needed; Terminate disposes the buffer and clears the reference.
 */
using System;
using System.IO;

namespace WebAxsW.Net
{
		public class WebAxsJsonCommandBase : WebAxsCommandBase
		{
				/// <summary>
				/// ダウンロードしたコンテンツストリームを取得または設定します。
				/// </summary>
				protected MemoryStream ContentStream { get; set; }

				/// <summary>
				/// JSONデータの解析に失敗したかどうかを示す値を取得します。
				/// </summary>
				public bool IsParseError { get; protected set; }

				/// <summary>
				/// WebAxsJsonCommandBase クラスのインスタンスを初期化します。
				/// </summary>
				public WebAxsJsonCommandBase()
				{
						Type = RequestType.DownloadStream;
				}
				
				/// <summary>
				/// 非同期HTTPリクエストを実行を開始します。
				/// </summary>
				public override void Execute()
				{
						base.Execute();
						
						IsParseError = false;
						
						// A caller-supplied DownloadStream is kept, and then ContentStream is not
						// replaced.
						if (DownloadStream == null) {
								ContentStream = new MemoryStream();
								DownloadStream = ContentStream;
						}
				}
				
				/// <summary>
				/// WebAxsJsonCommandBase クラスが使用しているリソースを削除します。
				/// </summary>
				public void Terminate()
				{
						if (ContentStream != null) {
								// Only the self-created buffer is disposed, never a
								// caller-supplied stream.
								ContentStream.Dispose();
								ContentStream = null;
						}
				}
		}
}
