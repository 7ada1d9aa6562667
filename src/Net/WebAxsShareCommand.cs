/*
 * Sends a POST to the share command with the escaped Path appended to the URI and Ttl sent as its
 * only parameter, then starts the request.
 */
using System;
using System.Collections.Generic;

namespace WebAxsW.Net
{
    public class WebAxsShareCommand : WebAxsCommandBase
    {
        public String Path { get; set; }

        public int Ttl { get; set; }

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WebAxsShareCommand()
        {
            this.Type = RequestType.DownloadString;
            this.Method = "POST";
        }
        #endregion

        #region オーバーライド：Execute
        /// <summary>
        /// リクエストオブジェクトを作成後にリクエストの発行を開始します。
        /// </summary>
        public override void Execute()
        {
            base.Execute();

            // コマンド文字列の作成
            this.BaseUri = MakeUri(AccessUrl, "share", EscapePath(this.Path));

            // パラメタの作成
            this.RequestParams = new KeyValuePair<string, string>[1];
            // Because the path travels in the URI, the parameter array needs exactly one slot,
            // which holds ttl as decimal text.
            this.RequestParams[0] = new KeyValuePair<string, string>(
                "ttl", this.Ttl.ToString());

            // リクエスト発行
            this.BeginRequest();
        }
        #endregion
    }
}
