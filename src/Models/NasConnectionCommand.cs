/*
 * Wraps a WebAxsCommandBase and relays its completion, and adds a second event that carries the
 * outcome of a connection attempt. The constructor subscribes to the inner command's
 * RequestCompleted and re-raises it with this wrapper as sender, so handlers can reach
 * NextProcess, NextProcessParam and the status flags. The public OnNasConnectionFinished overloads
 * raise NasConnectionFinished with a NasConnectionEventArgs that holds the success flag and,
 * depending on the overload, a text, a folder listing or a single file item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using WebAxsW.Net;
using WebAxsW.ViewModels;

namespace WebAxsW.Models
{
		/// <summary>
		/// NAS接続試行クラスです。
		/// </summary>
		public class NasConnectionCommand
		{
				/// <summary>
				/// WebAXS接続イベントのイベント ハンドラを表します。
				/// </summary>
				/// <param name="sender">イベントソース</param>
				/// <param name="e">イベント データを格納しているオブジェクト</param>
				public delegate void NasConnectionEventHandler(object sender, NasConnectionEventArgs e);

				/// <summary>
				/// 次の処理を表します。
				/// </summary>
				/// <param name="param">次の処理のパラメータ</param>
				public delegate void NextProcessDelegate(object param);

				/// <summary>
				/// WebAXS接続が終了したときに発生します。
				/// </summary>
				public event NasConnectionEventHandler NasConnectionFinished;

				/// <summary>
				/// HTTPリクエストが終了したときに発生します。
				/// </summary>
				public event EventHandler RequestCompleted;

				/// <summary>
				/// 内部で使用しているWebAXSコマンドクラスを取得します。
				/// </summary>
				public WebAxsCommandBase InnerCommand { get; private set; }

				/// <summary>
				/// エラー後の処理を実行するかどうかを示す値を取得または設定します。
				/// </summary>
				public bool DoAfterErrorProcess { get; set; }

				/// <summary>
				/// 次の処理を格納したデリゲートを取得または設定します。
				/// </summary>
				public NextProcessDelegate NextProcess { get; set; }

				/// <summary>
				/// 次の処理に引き継ぐパラメータを取得または設定します。
				/// </summary>
				public Object NextProcessParam { get; set; }

				/// <summary>
				/// NAS接続失敗が該当するかどうかを示す値を取得または設定します。
				/// </summary>
				public bool IsNasNotFound { get; set; }
				
				/// <summary>
				/// 認証が必要が該当するかどうかを示す値を取得または設定します。
				/// </summary>
				public bool IsSessionTimedOut { get; set; }
				
				/// <summary>
				/// NasConnecitonCommand クラスの新しいインスタンスを初期化します。
				/// </summary>
				/// <param name="command">WebAxsコマンドクラスのインスタンス</param>
				public NasConnectionCommand(WebAxsCommandBase command)
				{
						InnerCommand = command;
						// After this, the inner command holds a reference to this wrapper through
						// the handler.
						InnerCommand.RequestCompleted += new EventHandler(InnerCommand_RequestCompleted);
				}
				
				/// <summary>
				/// WebAXS接続が終了したことを通知します。
				/// </summary>
				/// <param name="succeeded">WebAXS接続に成功したかどうかを示す値</param>
				public void OnNasConnectionFinished(bool succeeded)
				{
						// The event is copied to a local before the null check, so a handler
						// removed between the check and the call cannot cause a null invocation.
						// No args are built when nothing is subscribed.
						NasConnectionEventHandler eh = NasConnectionFinished;
						if (eh != null) {
								NasConnectionEventArgs e = new NasConnectionEventArgs(succeeded);
								eh(this, e);
						}
				}
				
				/// <summary>
				/// WebAXS接続が終了したことをテキスト情報はを通知します。
				/// </summary>
				/// <param name="succeeded">WebAXS接続に成功したかどうかを示す値</param>
				/// <param name="text">文字列</param>
				public void OnNasConnectionFinished(bool succeeded, string text)
				{
						NasConnectionEventHandler eh = NasConnectionFinished;

						if (eh != null) {
								NasConnectionEventArgs e = new NasConnectionEventArgs(succeeded);
								// Only Text is added, and FileInfoList and FileInfoItem stay null.
								e.Text = text;
								eh(this, e);
						}
				}

				/// <summary>
				/// WebAXS接続が終了したことをフォルダ情報を通知します。
				/// </summary>
				/// <param name="succeeded">WebAXS接続に成功したかどうかを示す値</param>
				/// <param name="text">文字列</param>
				/// <param name="fileInfoList">ファイル情報</param>
				public void OnNasConnectionFinished(bool succeeded, string text, FileInfoListViewModel fileInfoList)
				{
						NasConnectionEventHandler eh = NasConnectionFinished;

						if (eh != null) {
								NasConnectionEventArgs e = new NasConnectionEventArgs(succeeded);
								e.Text = text;
								// FileInfoItem stays null, so handlers can tell this variant from
								// the item variant by which property is set.
								e.FileInfoList = fileInfoList;
								eh(this, e);
						}
				}
				
				/// <summary>
				/// WebAXS接続が終了したことを通知します。
				/// </summary>
				/// <param name="succeeded">WebAXS接続に成功したかどうかを示す値</param>
				/// <param name="text">文字列</param>
				/// <param name="fileInfoItem">ファイル情報</param>
				public void OnNasConnectionFinished(bool succeeded, string text, FileInfoItemViewModel fileInfoItem)
				{
						NasConnectionEventHandler eh = NasConnectionFinished;
						
						if (eh != null) {
								NasConnectionEventArgs e = new NasConnectionEventArgs(succeeded);
								e.Text = text;
								// FileInfoList stays null in this variant.
								e.FileInfoItem = fileInfoItem;
								eh(this, e);
						}
				}

				private void InnerCommand_RequestCompleted(object sender, EventArgs e)
				{
						EventHandler eh = RequestCompleted;
						if (eh != null) {
								// The sender becomes this wrapper, and the inner command's event
								// args pass through unchanged.
								eh(this, e);
						}
				}
		}
}
