/*
 * Builds a logout request and sends it as a string-download POST to the "logout" command under
 * AccessUrl.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace WebAxsW.Net
{
    public class WebAxsLogoutCommand : WebAxsCommandBase
    {
        public WebAxsLogoutCommand()
        {
            Type = RequestType.DownloadString;
            Method = "POST";
        }

        public override void Execute()
        {
            // The base step runs before BaseUri and RequestParams are set.
            base.Execute();

            // コマンド指定・ルートパラメータ
            BaseUri = MakeUri(AccessUrl, "logout", null);
            // POSTにパラメータが必要
            RequestParams = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string,string>("dummy", "null"),
            };

            // The request starts only after both the URI and the POST body are in place.
            BeginRequest();
        }
    }
}
