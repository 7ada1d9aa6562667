/*
 * Sends a WebAccess "rm" request for the given path as a POST whose reply is read as a string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace WebAxsW.Net
{
    /// <summary>call rm of WebAccess</summary>
    public class WebAxsRmCommand : WebAxsCommandBase
    {
        public string Path { get; set; }
        public WebAxsRmCommand() {
            Type = RequestType.DownloadString;
            Method = "POST";
        }
        public override void Execute() {
            base.Execute();
            // The escaped path travels in the URI, not in the request body.
            BaseUri = MakeUri(AccessUrl, "rm", EscapePath(Path));
            RequestParams = new KeyValuePair<string, string>[1];
            // The body carries only this fixed placeholder pair.
            RequestParams[0] = new KeyValuePair<string, string>("dummy", "null");
            // Starts the request only after the URI and parameters are set.
            BeginRequest();
        }
    }

}
