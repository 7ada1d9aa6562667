/*
 * Sends a GET to the user_config endpoint with no parameters and, on completion, deserializes the
 * JSON reply into UserConfigResult. DataContractJsonSerializer uses that class's property names as
 * the JSON keys. The login command's result type derives from the same class and so reads the same
 * fields.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Runtime.Serialization.Json;

namespace WebAxsW.Net
{
		/// <summary>
		/// コンフィグ取得要求クラスです。
		/// </summary>
		public class WebAxsUserConfigCommand : WebAxsJsonCommandBase
		{
				/// <summary>
				/// アクセス先のコンフィグ情報を取得します。
				/// </summary>
				public UserConfigResult Result { get; set; }
				
				/// <summary>
				/// WebAxsUserConfigCommand クラスの新しいインスタンスを初期化します。
				/// </summary>
				public WebAxsUserConfigCommand()
						: base()
				{
						Method = "GET";

						RequestCompleted += new EventHandler(Command_RequestCompleted);
				}
				
				/// <summary>
				/// 非同期HTTPリクエストを実行を開始します。
				/// </summary>
				public override void Execute()
				{
						base.Execute();
						
						// BaseUri is set after base.Execute and before BeginRequest, so the
						// request targets this endpoint.
						BaseUri = MakeUri(AccessUrl, "user_config", null);
						
						// 非同期リクエスト生成
						BeginRequest();
				}
				
				/// <summary>
				/// ユーザーコンフィグ情報クラスです。
				/// </summary>
				public class UserConfigResult
				{
						/// <summary>
						/// WebAXSのバージョン情報を取得または設定します。
						/// </summary>
						public decimal webaxs_version { get; set; }
				
						/// <summary>
						/// WebAXSユーザー名を取得または設定します。
						/// </summary>
						public string name { get; set; }
				
						/// <summary>
						/// 言語情報を取得または設定します。
						/// </summary>
						public string lang { get; set; }					
				}
	
				private void Command_RequestCompleted(object sender, EventArgs e)
				{
						try {
								// Only a successful response is parsed; otherwise Result keeps its
								// previous value.
								if (Succeeded) {
										// コンフィグ情報JSONデータをデシリアライズ
										var serializer = new DataContractJsonSerializer(typeof(UserConfigResult));
										Result = (UserConfigResult)serializer.ReadObject(DownloadStream);
								}
						} catch (Exception) {
								// デシリアライズ失敗
								Succeeded = false;
								// A malformed or mismatched body becomes a failure flagged as a
								// parse error instead of an exception that reaches the caller.
								IsParseError = true;
						} finally {
								// This runs whether parsing succeeded, failed or was skipped.
								Terminate();
						}
				}
		}
}
