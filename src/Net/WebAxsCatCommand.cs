/*
 * Builds a GET request for the cat operation on one escaped path and starts it, reading the
 * response as a stream.
 */
using System;

namespace WebAxsW.Net
{
    // WebAxs cat コマンドクラス
    public class WebAxsCatCommand : WebAxsCommandBase
    {
        public string Path { get; set; }

        public WebAxsCatCommand()
        {
            Type = RequestType.DownloadStream;
            Method = "GET";
        }

        public override void Execute()
        {
            base.Execute();

            BaseUri = MakeUri(AccessUrl, "cat", EscapePath(Path));
            BeginRequest();
        }
    }
}
