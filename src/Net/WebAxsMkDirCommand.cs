/*
 * Requests creation of a directory at Path. The constructor sets up a POST whose response is read
 * as a string. Execute then builds the mkdir address from AccessUrl and the escaped path, and
 * starts the request.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace WebAxsW.Net
{
    public class WebAxsMkDirCommand : WebAxsCommandBase
    {
        public string Path { get; set; }

        public WebAxsMkDirCommand()
        {
            this.Type = RequestType.DownloadString;
            this.Method = "POST";
        }

        public override void Execute()
        {
            base.Execute();

            // make private uri
            this.BaseUri = MakeUri(AccessUrl, "mkdir", EscapePath(Path));

            // dummy
            this.RequestParams = new KeyValuePair<string, string>[] {
                new KeyValuePair<string, string>("dummy", "null")};

            // begin request
            BeginRequest();
        }
    }
}
