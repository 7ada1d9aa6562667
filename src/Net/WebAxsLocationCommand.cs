/*
 * Sends a headers-only HEAD request to the absolute AccessUrl after the base Execute runs.
 */
using System;

namespace WebAxsW.Net
{
	public class WebAxsLocationCommand : WebAxsCommandBase
	{
		public WebAxsLocationCommand()
		{
			Type = HttpWebClientBase.RequestType.HeadersOnly;
			Method = "HEAD";
		}

		public override void Execute()
		{
			base.Execute();
			BaseUri = new Uri( AccessUrl, UriKind.Absolute );
			BeginRequest();
		}
	}
}
