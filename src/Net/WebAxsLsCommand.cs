using System;
using System.Runtime.Serialization.Json;
using WebAxsW.ViewModels;


namespace WebAxsW.Net
{
    /// <summary>
    /// ls API 要求
    /// </summary>
    public class WebAxsLsCommand : WebAxsJsonCommandBase
    {
        /// <summary>
        /// ls API 結果の配列
        /// </summary>
        public class LsResult
        {
            /// <summary>
            /// ファイル／ディレクトリの名称
            /// </summary>
            public string name { get; set; }

            /// <summary>
            /// ファイル／ディレクトリへの絶対パス
            /// </summary>
            public string path { get; set; }

            /// <summary>
            /// ディレクトリの場合は true
            /// </summary>
            public bool directory { get; set; }

            /// <summary>
            /// 書き込み権限の有無
            /// </summary>
            public bool writable { get; set; }

            /// <summary>
            /// ファイルサイズの場合はバイト単位で記録、ディレクトリの場合は 0
            /// </summary>
            public decimal size { get; set; }

            /// <summary>
            /// 最終アクセス日終
            /// </summary>
            public long atime { get; set; }

            /// <summary>
            /// 最終変更日時
            /// </summary>
            public long mtime { get; set; }

            /// <summary>
            /// 最終ステータス変更日時
            /// </summary>
            public long ctime { get; set; }
        }

        /// <summary>
        /// 対象ファイルのパスを取得／設定します。
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// 結果を取得します。
        /// </summary>
        public LsResult[] Results { get; set; }
        
        /// <summary>
        /// コンストラクター
        /// </summary>
        public WebAxsLsCommand()
        {
            Method = "GET";
            // The command handles its own completion, so every response is parsed here before
            // Terminate runs.
            RequestCompleted += Command_RequestCompleted;
        }

        /// <summary>
        /// API処理を実行します。
        /// </summary>
        public override void Execute()
        {
            base.Execute();

            // The path is escaped before it joins AccessUrl and "ls". BaseUri must be set before
            // BeginRequest starts the request.
            BaseUri = MakeUri(AccessUrl, "ls", EscapePath(this.Path));

            BeginRequest();
        }

        /// <summary>
        /// 要求完了時の処理を行います。
        /// </summary>
        /// <param name="sender">イベントの発生源</param>
        /// <param name="e">空のイベントデータ</param>
        void Command_RequestCompleted(object sender, EventArgs e)
        {
            // Terminate runs in the finally block whether parsing succeeded, failed or was
            // skipped.
            try
            {
                // On failure Results is not touched, so it stays null unless an earlier run set
                // it.
                if (Succeeded)
                {
                    // ls の結果を解析します。
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(WebAxsLsCommand.LsResult[]));

                    // The body must be a JSON array whose object keys match the lower-case
                    // LsResult property names. Anything that cannot be read lands in the catch
                    // below and marks the command failed.
                    this.Results = (WebAxsLsCommand.LsResult[])serializer.ReadObject(DownloadStream);
                }
            }
            catch (Exception)
            {
                // 正常に解析できなかった場合は失敗にします。
                Succeeded = false;
                IsParseError = true;
            }
            finally
            {
                // 後処理を行います。
                Terminate();
            }
        }
    }
}
