/*
 * Sends a POST to the login endpoint with user and password parameters, then deserializes the JSON
 * reply into Result when the inherited request completes. Execute calls base.Execute first, then
 * sets BaseUri and RequestParams, and calls BeginRequest only after that, so the request starts
 * once its target and parameters are set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Runtime.Serialization.Json;

namespace WebAxsW.Net
{
		/// <summary>
		/// ログイン要求クラスです。
		/// </summary>
		public class WebAxsLoginCommand : WebAxsJsonCommandBase
		{
				/// <summary>
				/// アクセス先のログインユーザー名を取得または設定します。
				/// </summary>
				public string User { get; set; }
				
				/// <summary>
				/// アクセス先のログインパスワードを取得または設定します。
				/// </summary>
				public string Password { get; set; }
				
				/// <summary>
				/// アクセス先のコンフィグ情報を取得します。
				/// </summary>
				public LoginResult Result { get; set; }
				
				/// <summary>
				/// WebAxsLoginCommand クラスの新しいインスタンスを初期化します。
				/// </summary>
				public WebAxsLoginCommand()
				 : base()
				{
						Method = "POST";

						// The handler is subscribed once per instance, so repeated Execute calls
						// on one object reuse it.
						RequestCompleted += new EventHandler(Command_RequestCompleted);
				}
				
				/// <summary>
				/// 非同期HTTPリクエストを実行を開始します。
				/// </summary>
				public override void Execute()
				{
						base.Execute();
						
						BaseUri = MakeUri(AccessUrl, "login", null);
						
						RequestParams = new KeyValuePair<string, string>[2];
						RequestParams[0] = new KeyValuePair<string, string>("user", EscapePath(User));
						RequestParams[1] = new KeyValuePair<string, string>("password", EscapePath(Password));

						// 非同期リクエスト生成
						BeginRequest();
				}
				
				private void Command_RequestCompleted(object sender, EventArgs e)
				{
						try {
								// A failed request leaves Result as it was, and only a successful
								// one is parsed.
								if (Succeeded) {
										// コンフィグ情報JSONデータをデシリアライズ
										var serializer = new DataContractJsonSerializer(typeof(LoginResult));
										Result = (LoginResult)serializer.ReadObject(DownloadStream);
								}
						} catch (Exception) {
								// デシリアライズ失敗
								Succeeded = false;
								// Any exception while reading the stream turns the command into a
								// failure marked as a parse error.
								IsParseError = true;
						} finally {
								// This runs on every path, whether the request failed, parsed or
								// threw.
								Terminate();
						}
				}
				
				/// <summary>
				/// ログイン結果クラスです。
				/// </summary>
				public class LoginResult : WebAxsUserConfigCommand.UserConfigResult
				{
				}
		}
}
