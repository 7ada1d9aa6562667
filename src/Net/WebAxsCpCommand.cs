/*
 * Builds a POST request for the cp operation that copies one or more escaped source paths into a
 * destination, and starts it with the response read as a string.
 */
using System;
using System.Collections.Generic;

namespace WebAxsW.Net
{
    // WebAxs cp コマンドクラス
    public class WebAxsCpCommand : WebAxsCommandBase
    {
        public List<string> SrcPaths { get; set; }
        public string DstPath { get; set; }

        public WebAxsCpCommand()
        {
            Type = RequestType.DownloadString;
            Method = "POST";
        }

        public override void Execute()
        {
            base.Execute();

            BaseUri = MakeUri(AccessUrl, "cp", null);
            // One slot per source plus a final slot for dst, e.g. two sources give src, src, dst
            // in that order; SrcPaths must not be null.
            RequestParams = new KeyValuePair<string, string>[SrcPaths.Count + 1];
            for (var index = 0; index < SrcPaths.Count; index++)
            {
                RequestParams[index] = new KeyValuePair<string, string>("src", EscapePath(SrcPaths[index]));
            }
            RequestParams[SrcPaths.Count] = new KeyValuePair<string, string>("dst", EscapePath(DstPath));
            BeginRequest();
        }
    }
}
