/*
 * Sends a POST to the mv command under AccessUrl, passing each source path as a repeated src
 * parameter and the destination as a final dst parameter, all path-escaped. SrcPaths and DstPath
 * must be set before Execute is called.
 */
using System;
using System.Collections.Generic;

namespace WebAxsW.Net
{
    public class WebAxsMvCommand : WebAxsCommandBase
    {
        public List<String> SrcPaths { get; set; }

        public String DstPath { get; set; }

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WebAxsMvCommand()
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
            this.BaseUri = MakeUri(AccessUrl, "mv", null);

            // パラメタの作成
            this.RequestParams = new KeyValuePair<string, string>[this.SrcPaths.Count + 1];

            // The array has one slot per source plus one. For example, two sources fill slots 0
            // and 1 with src, and dst lands in slot 2, so dst always comes last.
            for (int index = 0; index < this.SrcPaths.Count; index++)
            {
                this.RequestParams[index] = new KeyValuePair<string, string>(
                    "src", EscapePath(this.SrcPaths[index]));
            }
            this.RequestParams[this.SrcPaths.Count] = new KeyValuePair<string, string>(
                "dst", EscapePath(this.DstPath));

            // リクエスト発行
            this.BeginRequest();
        }
        #endregion
    }
}
