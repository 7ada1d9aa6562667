/*
 * Wraps each NAS CGI request in a NasConnectionCommand and tracks it while it runs, turning the
 * outcome into a success flag plus a message or result object. Each operation is a trio: a
 * *_GetCommand method builds the wrapper around a new inner command. A *_Execute method then
 * subscribes the matching completion handler, fills in user agent, timeout and, for most requests,
 * the session cookie and access URL, registers the command with AddCommand and starts it. That
 * handler reports through OnNasConnectionFinished and calls RemoveCommand in its finally block.
 * The running list, its lock and a manual-reset event let Disconnect, Abort and WaitDisconnected
 * cancel or wait on outstanding requests. Confirmation sets Version and may replace the access URL
 * that later requests read, so its result affects every request that follows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using WebAxsW.Net;
using WebAxsW.Resources;
using WebAxsW.ViewModels;

namespace WebAxsW.Models
{
    /// <summary>
    /// NASインフォメーションWebAxsリクエストを受け取り、結果を解析し、NASインフォメーションWebAxsレスポンスを返します。
    /// </summary>
    public class NasConnection : IDisposable
    {
        /// <summary>
        /// ファイル情報の並び順を比較します。
        /// </summary>
        public class FileInfoComparer : IComparer<FileInfoItemViewModel>
        {
            /// <summary>
            /// フォルダを先に、次に名前の順で比較します。
            /// </summary>
            /// <param name="x">比較対象Ａ</param>
            /// <param name="y">比較対象Ｂ</param>
            /// <returns>一致：0、不一致：-1/1</returns>
            public int Compare(FileInfoItemViewModel x, FileInfoItemViewModel y)
            {
                // Only mixed pairs are decided here: a directory against a file returns -1 and a
                // file against a directory returns 1, so folders always sort ahead of files
                // whatever their names.
                if (x.IsDirectory && !y.IsDirectory)
                {
                    return -1;
                }
                else if (!x.IsDirectory && y.IsDirectory)
                {
                    return 1;
                }
                // Two entries of the same kind fall through to an ordinal, case-sensitive
                // comparison by UTF-16 code value, so "Zeta" sorts before "alpha". Identical names
                // compare as 0, which FileInfoList_Completed treats as a duplicate.
                return string.Compare(x.Name, y.Name, StringComparison.Ordinal);
            }
        }

        /// <summary>
        /// 破棄済みフラグ
        /// </summary>
        private bool _disposed = false;
        /// <summary>
        /// NASインフォメーション
        /// </summary>
        private NasInfoItemViewModel _nasInfo = null;
        /// <summary>
        /// アクセスURL
        /// </summary>
        private string _accessUrl = null;
        /// <summary>
        /// NASコネクション実行中のコマンド
        /// </summary>
        private List<NasConnectionCommand> _cmdList = null;
        /// <summary>
        /// NASコネクション実行中のコマンドを操作するためのロック用オブジェクト
        /// </summary>
        private object _cmdListLock = null;
        /// <summary>
        /// NASコネクション実行中のコマンドの状態表すイベント
        /// </summary>
        private ManualResetEvent _cmdListEmptyEvent = null;

        /// <summary>
        /// Confirmation_Completed rejects a reported webaxs_version below this value with a strict
        /// less-than, so 2.9 fails and 3.0 passes.
        /// </summary>
        private const decimal REQUIRED_MINIMUM_VERSION = (decimal)3.0;
        /// <summary>
        /// Picture_Execute requests THUMBSIZE_4L once Version reaches this value and THUMBSIZE_3L
        /// below it; 3.29 still gets 3L, while 3.3 gets 4L.
        /// </summary>
        private const decimal STANDARD_VERSION = (decimal)3.3;

        /// <summary>
        /// NASバージョン
        /// </summary>
        public decimal Version
        {
            // Holds 0, the decimal default, until Confirmation_Completed copies in the server's
            // version, so a Picture_Execute issued before confirmation takes the below-3.3 branch.
            // The setter is public, so callers can also set it directly.
            get;
            set;
        }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="item">NASインフォメーション</param>
        public NasConnection(NasInfoItemViewModel item)
        {
            // The NAS item is kept by reference. Command_CheckError clears its SessionCookie on a
            // session timeout, and most Execute methods read the cookie from it when they
            // configure a request, so changes to the item are seen by later requests.
            _nasInfo = item;
            // _accessUrl starts as the item's AccessUrl and is the base URL for most requests.
            // GetRedirectUrl may later replace it with the redirected URL without touching the
            // item's own AccessUrl.
            _accessUrl = _nasInfo.AccessUrl;

            _cmdList = new List<NasConnectionCommand>();
            _cmdListLock = new object();
            // Created signaled because the list starts empty. AddCommand resets it and
            // RemoveCommand sets it again when the last command leaves, so WaitDisconnected
            // returns at once when nothing is running.
            _cmdListEmptyEvent = new ManualResetEvent(true);
        }

        /// <summary>
        /// 現在実行中のコマンドを取り消します。
        /// </summary>
        public void Disconnect()
        {
            // Holding the lock keeps AddCommand and RemoveCommand from changing the list while it
            // is walked.
            lock (_cmdListLock)
            {
                if (_cmdList.Count > 0)
                {
                    // 現在コネクション中のリクエストをキャンセルする
                    foreach (NasConnectionCommand connCmd in _cmdList)
                    {
                        // Every listed command is aborted with the user-cancel flag fixed to true,
                        // unlike Abort, which lets the caller choose the flag. Completed is then
                        // called on each inner command right away.
                        connCmd.InnerCommand.Abort(true);
                        connCmd.InnerCommand.Completed();
                    }
                }
            }
        }

        /// <summary>
        /// コネクション用のキャンセル処理の終了を待機します。
        /// </summary>
        public void WaitDisconnected()
        {
            // Blocks the calling thread until the running list becomes empty or the configured
            // DisconnectedTimeout elapses, whichever comes first. The WaitOne result is discarded,
            // so the caller cannot tell whether the timeout was reached. Only RemoveCommand sets
            // the event, so after Disconnect this waits for the completion handlers' finally
            // blocks.
            _cmdListEmptyEvent.WaitOne(App.Model.Config.ConnectionInfo.DisconnectedTimeout);
        }

        /// <summary>
        /// 指定したコマンドを中止します。
        /// </summary>
        /// <param name="target">対象のコマンド</param>
        /// <param name="isCancel">ユーザーキャンセルの場合はtrue、それ以外はfalse</param>
        /// <returns>コマンド終了成功でtrue、失敗でfalse</returns>
        public bool Abort(NasConnectionCommand target, bool isCancel)
        {
            // Matching is by reference against the running list. A command already taken out by
            // RemoveCommand, or never started, is not found, and the method returns false without
            // touching it.
            lock (_cmdListLock)
            {
                foreach (NasConnectionCommand cmd in _cmdList)
                {
                    if (cmd == target)
                    {
                        // Only the first match is aborted and completed; the return leaves the
                        // loop at once and releases the lock.
                        cmd.InnerCommand.Abort(isCancel);
                        cmd.InnerCommand.Completed();
                        return true;
                    }
                }
            }
            // False means the target was not in the running list at the moment of the call.
            return false;
        }

        /// <summary>
        /// ネットワーク接続できるかを返します。
        /// </summary>
        /// <param name="message">メッセージ</param>
        /// <returns>ネットワーク接続確認に成功した場合はtrue、それ以外はfalse</returns>
        public bool IsNetworkAvailable(out string message)
        {
            // message stays null on success, so it carries information only after a false result.
            message = null;
            // Only asks the operating system whether any network interface is up; the NAS is not
            // contacted, so true does not mean the NAS is reachable.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                message = AppResources.ERROR_NETWORKOFFLINE;
                return false;
            }
            return true;
        }

        #region Private Methods

        /// <summary>
        /// 通信中のコマンドを追加します。
        /// </summary>
        /// <param name="command"></param>
        private void AddCommand(NasConnectionCommand command)
        {
            lock (_cmdListLock)
            {
                // The add and the Reset happen under one lock, so WaitDisconnected cannot see the
                // event still signaled while a command is already listed.
                _cmdList.Add(command);
                _cmdListEmptyEvent.Reset();
            }
        }

        /// <summary>
        /// 通信中のコマンドを削除します。
        /// </summary>
        /// <param name="command"></param>
        private void RemoveCommand(NasConnectionCommand command)
        {
            lock (_cmdListLock)
            {
                // The inner command is disposed first, before the membership check, so each
                // completion handler's finally releases the inner command here whether or not the
                // command was still listed.
                command.InnerCommand.Dispose();
                // A command that is not listed, because it was never added or was already removed,
                // is skipped here rather than treated as an error.
                if (_cmdList.Contains(command))
                {
                    _cmdList.Remove(command);
                }
                // The event is set only once the list is empty, which is what WaitDisconnected
                // waits on. With two running commands, the first removal leaves Count at 1 and the
                // event stays reset.
                if (_cmdList.Count <= 0)
                {
                    _cmdListEmptyEvent.Set();
                }
            }
        }

        /// <summary>
        /// 指定したクラスの汎用的なインスタンスを作成します。
        /// </summary>
        /// <typeparam name="T">汎用型となる引数</typeparam>
        /// <returns></returns>
        private T Command_GetInstance<T>() where T : class, IDisposable, new()
        {
            // The new instance sits in tmpCmd until it is handed to command, and tmpCmd is cleared
            // before the finally block runs, so the success path never disposes the object it
            // returns.
            T tmpCmd = null;
            T command = null;
            try
            {
                tmpCmd = new T();
                command = tmpCmd;
                tmpCmd = null;
                return command;
            }
            catch (Exception)
            {
                // If the constructor throws, null is returned instead of the exception, and the
                // *_GetCommand methods pass that value straight into the NasConnectionCommand
                // constructor.
                return null;
            }
            finally
            {
                if (tmpCmd != null)
                {
                    tmpCmd.Dispose();
                }
            }
        }

        /// <summary>
        /// 処理完了したコマンドのエラーをチェックします。
        /// </summary>
        /// <param name="command">ネットワーク接続コマンド</param>
        private void Command_CheckError(NasConnectionCommand command)
        {
            // The checks below run in a fixed priority order: JSON parse failure, cancel, timeout,
            // HTTP status, transport exception, then a generic fallback. Exactly one branch
            // reports, and every branch reports with a false success flag.
            WebAxsCommandBase innerCmd = command.InnerCommand;

            // JSONコマンドのパースエラー
            WebAxsJsonCommandBase jsonCmd = innerCmd as WebAxsJsonCommandBase;
            // Only JSON-based commands can be parse errors; the as-cast yields null for other
            // command types, so they skip this branch. A parse error wins even when the command
            // also reports being canceled or timed out.
            if (jsonCmd != null && jsonCmd.IsParseError)
            {
                command.OnNasConnectionFinished(false, AppResources.ERROR_PARSEFAILED);
            }
            // キャンセルされた場合
            else if (innerCmd.Canceled)
            {
                // Cancellation is checked before timeout, so a command flagged as both reports the
                // cancel message.
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTCANCELED);
            }
            // タイムアウトした場合
            else if (innerCmd.TimedOut)
            {
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTTIMEDOUT);
            }
            // HTTP通信が行われ、エラーコードが返却された場合
            else if (innerCmd.HasStatus)
            {
                // An HTTP error status with an empty body is reported as the NAS not being found.
                // IsNasNotFound is set so the caller can tell this apart from other failures.
                if (string.IsNullOrEmpty(innerCmd.DownloadString))
                {
                    command.IsNasNotFound = true;
                    command.OnNasConnectionFinished(false, AppResources.ERROR_NASNOTFOUND);
                }
                else if (innerCmd.DownloadString == "Cannot copy a directory into itself" ||
                         innerCmd.DownloadString == "Cannot copy a folder into itself")
                {
                    // The body is compared with ==, so matching is exact and case-sensitive. Here
                    // and in the similar pairs below, the "directory" and "folder" wordings map to
                    // the same resource message.
                    command.OnNasConnectionFinished(false, AppResources.ERROR_CANNOTCOPYITSELF);
                }
                else if (innerCmd.DownloadString == "Cannot move a directory into itself" ||
                         innerCmd.DownloadString == "Cannot move a folder into itself")
                {
                    command.OnNasConnectionFinished(false, AppResources.ERROR_CANNOTMOVEITSELF);
                }
                else if (innerCmd.DownloadString == "Command not supported in the current configuration")
                {
                    command.OnNasConnectionFinished(false, AppResources.ERROR_NOTSUPPORTEDCONFIG);
                }
                else if (innerCmd.DownloadString == "Destination does not exist")
                {
                    command.OnNasConnectionFinished(false, AppResources.ERROR_DESTNOTEXIST);
                }
                else if (innerCmd.DownloadString == "Destination is not a directory" ||
                         innerCmd.DownloadString == "Destination is not a folder")
                {
                    command.OnNasConnectionFinished(false, AppResources.ERROR_DESTNOTFOLDER);
                }
                else if (innerCmd.DownloadString == "Disk quota exceeded")
                {
                    command.OnNasConnectionFinished(false, AppResources.ERROR_DISKQUOTAEXCEEDED);
                }
                else if (innerCmd.DownloadString == "File exists")
                {
                    command.OnNasConnectionFinished(false, AppResources.ERROR_FILEEXISTS);
                }
                else if (innerCmd.DownloadString == "Illegal login name or password")
                {
                    command.OnNasConnectionFinished(false, AppResources.ERROR_LOGINFAILED);
                }
                else if (innerCmd.DownloadString == "Invalid BuffaloNAS.com name")
                {
                    command.OnNasConnectionFinished(false, AppResources.ERROR_INVALIDBUFFALONASNAME);
                }
                else if (innerCmd.DownloadString == "Invalid filename")
                {
                    command.OnNasConnectionFinished(false, AppResources.ERROR_INVALIDFILENAME);
                }
                else if (innerCmd.DownloadString == "Method not allowed")
                {
                    // HTTPSによるアクセス
                    command.OnNasConnectionFinished(false, AppResources.ERROR_METHODNOTALLOWED);
                }
                else if (innerCmd.DownloadString == "Missing destination file operand")
                {
                    command.OnNasConnectionFinished(false, AppResources.ERROR_MISSINGDESTFILE);
                }
                else if (innerCmd.DownloadString == "Missing file operand")
                {
                    command.OnNasConnectionFinished(false, AppResources.ERROR_MISSINGFILE);
                }
                else if (innerCmd.DownloadString == "No Internet Connection is currently available")
                {
                    command.OnNasConnectionFinished(false, AppResources.ERROR_NOCONNECTION);
                }
                else if (innerCmd.DownloadString == "No space left on device")
                {
                    command.OnNasConnectionFinished(false, AppResources.ERROR_NOSPACE);
                }
                else if (innerCmd.DownloadString == "No such directory" ||
                         innerCmd.DownloadString == "No such folder")
                {
                    command.OnNasConnectionFinished(false, AppResources.ERROR_NOSUCHFOLDER);
                }
                else if (innerCmd.DownloadString == "No such file or directory" ||
                         innerCmd.DownloadString == "No such file or folder")
                {
                    command.OnNasConnectionFinished(false, AppResources.ERROR_NOSUCHFILEORFOLDER);
                }
                else if (innerCmd.DownloadString == "Not a plain file")
                {
                    command.OnNasConnectionFinished(false, AppResources.ERROR_NOTPLAINFILE);
                }
                else if (innerCmd.DownloadString == "Not found")
                {
                    command.OnNasConnectionFinished(false, AppResources.ERROR_NOTFOUND);
                }
                else if (innerCmd.DownloadString == "Permission denied")
                {
                    command.OnNasConnectionFinished(false, AppResources.ERROR_PERMISSIONDENIED);
                }
                else if (innerCmd.DownloadString == "Session timed out")
                {
                    // Clearing the shared SessionCookie means later Execute calls that copy the
                    // cookie send null until something sets it again. IsSessionTimedOut marks this
                    // case for the caller.
                    _nasInfo.SessionCookie = null;

                    command.IsSessionTimedOut = true;
                    command.OnNasConnectionFinished(false, AppResources.ERROR_SESSIONTIMEDOUT);
                }
                else if (innerCmd.DownloadString == "Syntax error")
                {
                    command.OnNasConnectionFinished(false, AppResources.ERROR_SYNTAXERROR);
                }
                else if (innerCmd.DownloadString == "The request timed out")
                {
                    command.OnNasConnectionFinished(false, AppResources.ERROR_THEREQUESTTIMEDOUT);
                }
                else if (innerCmd.DownloadString == "This file format may not be supported")
                {
                    command.OnNasConnectionFinished(false, AppResources.ERROR_FORMATNOTSUPPORTED);
                }
                else if (innerCmd.DownloadString == "Unsupported file type")
                {
                    command.OnNasConnectionFinished(false, AppResources.ERROR_UNSUPPORTEDTYPE);
                }
                else
                {
                    // Body text not listed above is passed through unchanged as the message, so an
                    // unrecognized server reply still reaches the caller rather than being
                    // replaced by a generic error.
                    command.OnNasConnectionFinished(false, innerCmd.DownloadString);
                }
            }
            // 例外終了した場合
            else if (innerCmd.HasExceptionStatus)
            {
                // エラーの内容によりエラーメッセージを切り分ける
                // 応答に失敗
                if (innerCmd.ExceptionStatus == WebExceptionStatus.UnknownError)
                {
                    // WebExceptionStatus.UnknownError is treated like an empty HTTP error body:
                    // the NAS is reported as not found and IsNasNotFound is set. Otherwise a
                    // response URI beginning with "https" (case-insensitive, current culture) gets
                    // the HTTPS message, and anything else the general request-error message.
                    command.IsNasNotFound = true;
                    command.OnNasConnectionFinished(false, AppResources.ERROR_NASNOTFOUND);
                }
                else if (innerCmd.ResponseUri != null && innerCmd.ResponseUri.ToString().StartsWith("https", StringComparison.CurrentCultureIgnoreCase))
                {
                    // HTTPSによるアクセスは未対応
                    command.OnNasConnectionFinished(false, AppResources.ERROR_HTTPSNOTSUPPORTED);
                }
                else
                {
                    // エラーメッセージ=「ネットワーク通信に失敗しました。」
                    command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTERROR);
                }
            }
            // エラーの内容が未設定の場合
            else
            {
                // Reached when none of the flags above is set, for example a failed command that
                // recorded neither a status nor an exception.
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTEXCEPTION);
            }
        }

        /// <summary>
        /// コマンドの実行が完了した時に呼び出します。
        /// </summary>
        /// <param name="command">ネットワーク接続コマンド</param>
        public void Command_Finished(NasConnectionCommand command)
        {
            // Only forwards to the inner command's Completed. It neither reports a result nor
            // calls RemoveCommand; the handlers subscribed in the Execute methods do both.
            command.InnerCommand.Completed();
        }

        #endregion

        #region WebAxsUserConfig.cgi

        /// <summary>
        /// WebAxsUserConfigCommandが実行できるようにコマンドをラップした汎用コンテナを取得します。
        /// </summary>
        /// <returns>ネットワーク接続コマンド</returns>
        public NasConnectionCommand Confirmation_GetCommand()
        {
            // Each *_GetCommand creates a new inner command on every call. A wrapper is meant for
            // its matching Execute method: passing, say, a File_GetCommand wrapper to
            // Login_Execute makes that method's cast throw, and its catch reports
            // ERROR_REQUESTFAILED.
            return new NasConnectionCommand(Command_GetInstance<WebAxsUserConfigCommand>());
        }

        /// <summary>
        /// WebAxsUserConfig.cgiの実行を開始します。
        /// </summary>
        /// <param name="command">ネットワーク接続コマンド</param>
        public void Confirmation_Execute(NasConnectionCommand command)
        {
            try
            {
                // 完了イベントのデリゲートを登録
                command.RequestCompleted += new EventHandler(Confirmation_Completed);

                // The handler is subscribed before the request starts, so a completion raised
                // while Execute is still running is not missed.
                WebAxsUserConfigCommand cmd = (WebAxsUserConfigCommand)command.InnerCommand;
                // UserAgent and Timeout are read from the shared connection settings on each call,
                // so a settings change applies to the next request in every Execute method.
                cmd.UserAgent = App.Model.Config.ConnectionInfo.UserAgent;
                cmd.Timeout = App.Model.Config.ConnectionInfo.ConnectionTimeout;
                // AccessUrlをセットします。
                cmd.AccessUrl = _nasInfo.AccessUrl;

                // Unlike most requests, confirmation sends no session cookie and uses the item's
                // AccessUrl rather than _accessUrl, so it starts from the configured address even
                // after a redirect was recorded. Registering before Execute keeps the command
                // visible to Disconnect and Abort for the whole request.
                AddCommand(command);
                // コネクションを開始する
                cmd.Execute();
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTFAILED);
            }
        }

        /// <summary>
        /// WebAxsUserConfig.cgiの実行が完了した時のイベントハンドラです。
        /// </summary>
        /// <param name="sender">NasConnectionCommand</param>
        /// <param name="e">引数</param>
        private void Confirmation_Completed(object sender, EventArgs e)
        {
            // The sender is the wrapper whose RequestCompleted this handler was attached to in
            // Confirmation_Execute; the inner command and its results are reached through it.
            NasConnectionCommand command = sender as NasConnectionCommand;
            try
            {
                WebAxsUserConfigCommand cmd = (WebAxsUserConfigCommand)command.InnerCommand;
                // リダイレクト後のURLを取得します。
                if (GetRedirectUrl(command))
                {
                    // GetRedirectUrl runs before the success check, so the access URL can be
                    // updated, or the request rejected with the name error, even when the command
                    // itself failed. A false result means that message was already sent, and
                    // nothing more is reported.
                    if (cmd.Succeeded)
                    {
                        // バージョン情報から取得する
                        Version = cmd.Result.webaxs_version;
                        // Version is stored before the range check, so even a rejected server's
                        // version stays readable. For example, a reported 2.5 sets Version to 2.5
                        // and then reports ERROR_UNSUPPORTEDVERSION.
                        if (Version < REQUIRED_MINIMUM_VERSION)
                        {
                            // 対応していないバージョン
                            command.OnNasConnectionFinished(false, AppResources.ERROR_UNSUPPORTEDVERSION);
                        }
                        else
                        {
                            // 成功
                            command.OnNasConnectionFinished(true);
                        }
                    }
                    else
                    {
                        // Failure details go through the shared classifier, which may also set
                        // IsNasNotFound or IsSessionTimedOut on the wrapper.
                        Command_CheckError(command);
                    }
                }
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTEXCEPTION);
            }
            finally
            {
                // RemoveCommand runs on every exit path, including exceptions caught above, so the
                // inner command is disposed and the empty event can be signaled.
                RemoveCommand(command);
            }
        }

        /// <summary>
        /// リダイレクト後のURLを取得します。
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private bool GetRedirectUrl(NasConnectionCommand command)
        {
            // ユーザー設定情報
            WebAxsUserConfigCommand cmd = (WebAxsUserConfigCommand)command.InnerCommand;

            // LAN側からの取得のみリダイレクト後のURLを取得する
            if (_nasInfo.AccessType != NasInfoItemViewModel.NasAccessType.BuffaloNas)
            {
                // Only the NasAccessType value tested above takes part in redirect handling. Every
                // other access type returns true without changing _accessUrl.
                return true;
            }

            // アクセスURLをセットします。
            if (cmd.HasResponse == false || cmd.ResponseUri == null)
            {
                // With no response or no response URI there is nothing to compare, so the current
                // access URL is kept. True lets Confirmation_Completed go on to its success check.
                return true;
            }

            // The full string forms are compared. A different response URI means the request ended
            // somewhere else, and that URL becomes the base for later requests.
            if (cmd.RequestUri.ToString() != cmd.ResponseUri.ToString())
            {
                string responseUrl = cmd.ResponseUri.ToString();
                int rpcIndex = responseUrl.IndexOf("/rpc/");
                // The URL is cut just after the slash that begins "/rpc/". For example, if "/rpc/"
                // starts at index 20, Substring(0, 21) keeps the first 21 characters, ending with
                // that slash. A response URL without "/rpc/" is kept whole.
                if (rpcIndex > 0)
                {
                    responseUrl = responseUrl.Substring(0, rpcIndex + 1);
                }
                // Only this field changes, and _nasInfo.AccessUrl keeps the original value, so
                // Confirmation_Execute still starts from the configured address.
                _accessUrl = responseUrl;
            }
            else if (cmd.ResponseUri.ToString().StartsWith(App.Model.Config.ConnectionInfo.BuffaloNasUrl, StringComparison.CurrentCultureIgnoreCase))
            {
                // No redirect happened, yet the response URI begins with the configured
                // BuffaloNasUrl setting (compared case-insensitively), so the name error is
                // reported here. False tells Confirmation_Completed that this result is already
                // reported.
                command.OnNasConnectionFinished(false, AppResources.ERROR_BUFFALONASNAME);
                return false;
            }
            return true;
        }

        #endregion

        #region ls.cgi

        /// <summary>
        /// ファイル情報リスト取得が実行できるようにコマンドをラップした汎用コンテナを取得します。
        /// </summary>
        /// <returns>ネットワーク接続コマンド</returns>
        public NasConnectionCommand FileInfoList_GetCommand()
        {
            return new NasConnectionCommand(Command_GetInstance<WebAxsLsCommand>());
        }

        /// <summary>
        /// ls.cgiを使用してファイル情報リストの取得を開始します。
        /// </summary>
        /// <param name="command">ネットワーク接続コマンド</param>
        /// <param name="path">パス</param>
        /// <param name="isThumbnail">サムネイル取得フラグ</param>
        /// <param name="enableIconCache">アイコンキャッシュ有効フラグ</param>
        public void FileInfoList_Execute(NasConnectionCommand command, string path, bool isThumbnail, bool enableIconCache)
        {
            try
            {
                // 完了イベントのデリゲートを登録
                command.RequestCompleted += new EventHandler(FileInfoList_Completed);

                WebAxsLsCommand cmd = (WebAxsLsCommand)command.InnerCommand;
                cmd.UserAgent = App.Model.Config.ConnectionInfo.UserAgent;
                cmd.Timeout = App.Model.Config.ConnectionInfo.ConnectionTimeout;
                // The cookie is copied when the request is configured; a later change to
                // _nasInfo.SessionCookie does not alter a request already set up.
                cmd.Cookie = _nasInfo.SessionCookie;
                cmd.AccessUrl = _accessUrl;

                cmd.Path = path;
                // The two flags travel in Param as a bool array so the completion handler can read
                // them back. Index 0 is the thumbnail flag and index 1 the icon-cache flag, and
                // both sides must keep that order.
                cmd.Param = new bool[] { isThumbnail, enableIconCache };

                AddCommand(command);
                // コネクションを開始する
                cmd.Execute();
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTFAILED);
            }
        }

        /// <summary>
        /// ls.cgiを使用したファイル情報リスト取得が完了した時のイベントハンドラです。
        /// </summary>
        /// <param name="sender">NasConnectionCommand</param>
        /// <param name="e">引数</param>
        private void FileInfoList_Completed(object sender, EventArgs e)
        {
            NasConnectionCommand command = sender as NasConnectionCommand;
            try
            {
                WebAxsLsCommand cmd = (WebAxsLsCommand)command.InnerCommand;
                if (cmd.Succeeded)
                {
                    List<FileInfoItemViewModel> fileInfoList = new List<FileInfoItemViewModel>();
                    // A fresh list and comparer are used for each response. The list stays sorted
                    // because every item is inserted at its search position.
                    FileInfoComparer comparer = new FileInfoComparer();

                    // The casts assume Param still holds the two-element array set in
                    // FileInfoList_Execute.
                    bool isThumbnail = ((bool[])cmd.Param)[0];
                    bool enableIconCache = ((bool[])cmd.Param)[1];

                    // The server's own order does not matter, because the sorted insert below
                    // reorders every entry.
                    foreach (WebAxsLsCommand.LsResult result in cmd.Results)
                    {
                        // Entries whose names begin with a dot are dropped before a view model is
                        // built. StartsWith with a string argument compares using the current
                        // culture.
                        if (result.name.StartsWith("."))
                        {
                            // 先頭が「.」から始まるファイル/フォルダは非表示
                            continue;
                        }
                        FileInfoItemViewModel item = new FileInfoItemViewModel();
                        item.Name = result.name;
                        item.Path = result.path;
                        item.IsDirectory = result.directory;
                        item.IsWritable = result.writable;
                        item.Size = result.size;
                        item.AccessTime = FileInfoItemViewModel.ToDateTime(result.atime);
                        item.ModifyTime = FileInfoItemViewModel.ToDateTime(result.mtime);
                        item.ChangeTime = FileInfoItemViewModel.ToDateTime(result.ctime);
                        FileTypeItem associationItem = null;
                        if (item.IsDirectory)
                        {
                            // Directories get an empty size text and the shared folder type entry.
                            // Files get a formatted size and a type looked up from their name.
                            item.SizeText = "";
                            associationItem = App.Model.Config.FileTypeList.FolderItem;
                        }
                        else
                        {
                            item.SizeText = FileInfoItemViewModel.ToSizeText(result.size);
                            associationItem = App.Model.Config.FileTypeList.GetAssociationItem(item.Name);
                        }
                        // Icons are copied only when thumbnails are off or the item is not a
                        // Picture type. With thumbnails on, picture items leave Icon unset here.
                        item.TypeId = associationItem.Id;

                        // サムネイル取得なしもしくは対象外ファイルタイプの場合
                        if (isThumbnail == false || item.TypeId != FileTypeItem.FileTypeId.Picture)
                        {
                            // アイコン取得
                            item.Icon = associationItem.Icon;
                        }

                        // 挿入位置を検索
                        int index = fileInfoList.BinarySearch(item, comparer);
                        // BinarySearch on the sorted list returns a negative value whose
                        // complement is the insertion point. Example: with the list [folder "a",
                        // file "b"], a new file "a" sorts after the folder and before "b", so
                        // BinarySearch returns ~1 and the item is inserted at index 1. A zero
                        // comparison gives a non-negative index and the entry is skipped, so a
                        // duplicate name of the same kind appears once.
                        if (index < 0)
                        {
                            fileInfoList.Insert(~index, item);
                        }
                    }

                    // ファイルリストビューモデルを作成する
                    FileInfoListViewModel fileInfoListViewModel = new FileInfoListViewModel();
                    foreach (FileInfoItemViewModel item in fileInfoList)
                    {
                        // Items are copied into All in sorted order.
                        fileInfoListViewModel.All.Add(item);
                    }
                    fileInfoList.Clear();
                    // SetSubCollection receives false plus the two original flags. The result is
                    // then reported with an empty message and the view model as payload.
                    fileInfoListViewModel.SetSubCollection(false, isThumbnail, enableIconCache);
                    command.OnNasConnectionFinished(true, "", fileInfoListViewModel);
                }
                else
                {
                    Command_CheckError(command);
                }
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTEXCEPTION);
            }
            finally
            {
                RemoveCommand(command);
            }
        }

        #endregion

        #region thumbnail.cgi

        /// <summary>
        /// サムネイル取得が実行できるようにコマンドをラップした汎用コンテナを取得します。
        /// </summary>
        /// <returns>ネットワーク接続コマンド</returns>
        public NasConnectionCommand Thumbnail_GetCommand()
        {
            return new NasConnectionCommand(Command_GetInstance<WebAxsThumbnailCommand>());
        }

        /// <summary>
        /// thumbnail.cgiを使用してサムネイル取得を開始します。
        /// </summary>
        /// <param name="command">ネットワーク接続コマンド</param>
        /// <param name="item">ファイル情報アイテム</param>
        public void Thumbnail_Execute(NasConnectionCommand command, FileInfoItemViewModel item)
        {
            try
            {
                // 完了イベントのデリゲートを登録
                command.RequestCompleted += new EventHandler(Thumbnail_Completed);

                WebAxsThumbnailCommand cmd = (WebAxsThumbnailCommand)command.InnerCommand;
                cmd.UserAgent = App.Model.Config.ConnectionInfo.UserAgent;
                cmd.Timeout = App.Model.Config.ConnectionInfo.ConnectionTimeout;
                cmd.Cookie = _nasInfo.SessionCookie;
                cmd.AccessUrl = _accessUrl;

                // This path owns its buffer: a MemoryStream is created here and disposed by
                // Thumbnail_Completed on success and on failure, or in the catch below if starting
                // fails.
                cmd.DownloadStream = new MemoryStream();
                // Always requests THUMBSIZE_L, unlike Picture_Execute, which picks its size from
                // Version.
                cmd.ThumbnailSize = WebAxsThumbnailCommand.THUMBSIZE_L;
                cmd.Path = item.Path;
                // Param carries the item itself so the handler can store the thumbnail bytes on it
                // and return it as the payload.
                cmd.Param = item;

                AddCommand(command);
                // コネクションを開始する
                cmd.Execute();
            }
            catch (Exception)
            {
                // The null check covers an exception raised before a stream was assigned to the
                // inner command.
                if (command.InnerCommand.DownloadStream != null)
                {
                    command.InnerCommand.DownloadStream.Dispose();
                }
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTFAILED);
            }
        }

        /// <summary>
        /// thumbnail.cgiを使用したサムネイル取得が完了した時のイベントハンドラです。
        /// </summary>
        /// <param name="sender">NasConnectionCommand</param>
        /// <param name="e">引数</param>
        private void Thumbnail_Completed(object sender, EventArgs e)
        {
            NasConnectionCommand command = sender as NasConnectionCommand;
            try
            {
                WebAxsThumbnailCommand cmd = (WebAxsThumbnailCommand)command.InnerCommand;

                FileInfoItemViewModel item = (FileInfoItemViewModel)cmd.Param;
                if (cmd.Succeeded)
                {
                    MemoryStream ms = cmd.DownloadStream as MemoryStream;
                    // ToArray copies the whole buffer regardless of the stream position, so all
                    // downloaded bytes are kept even if the stream is left at its end.
                    item.Thumbnail = ms.ToArray();
                    ms.Dispose();

                    // The item, now holding its Thumbnail bytes, is the payload, with an empty
                    // message.
                    command.OnNasConnectionFinished(true, "", item);
                }
                else
                {
                    // On failure the buffer is disposed before the error is classified; the item's
                    // Thumbnail is left as it was.
                    cmd.DownloadStream.Dispose();
                    Command_CheckError(command);
                }
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTEXCEPTION);
            }
            finally
            {
                RemoveCommand(command);
            }
        }

        #endregion

        #region cat.cgi

        /// <summary>
        /// ファイルが実行できるようにコマンドをラップした汎用コンテナを取得します。
        /// </summary>
        /// <returns>ネットワーク接続コマンド</returns>
        public NasConnectionCommand File_GetCommand()
        {
            return new NasConnectionCommand(Command_GetInstance<WebAxsCatCommand>());
        }

        /// <summary>
        /// cat.cgiを使用してファイルの取得を開始します。
        /// </summary>
        /// <param name="command">ネットワーク接続コマンド</param>
        /// <param name="item">ファイル情報アイテム</param>
        /// <param name="stream">保存先</param>
        public void File_Execute(NasConnectionCommand command, FileInfoItemViewModel item, Stream stream)
        {
            try
            {
                // 完了イベントのデリゲートを登録
                command.RequestCompleted += new EventHandler(File_Completed);

                WebAxsCatCommand cmd = (WebAxsCatCommand)command.InnerCommand;
                cmd.UserAgent = App.Model.Config.ConnectionInfo.UserAgent;
                cmd.Timeout = App.Model.Config.ConnectionInfo.ConnectionTimeout;
                cmd.Cookie = _nasInfo.SessionCookie;
                cmd.AccessUrl = _accessUrl;

                // The caller supplies the destination stream. File_Completed disposes it only on
                // failure, so on success it stays open for the caller.
                cmd.DownloadStream = stream;
                cmd.Path = item.Path;
                cmd.Param = item;

                AddCommand(command);
                // コネクションを開始する
                cmd.Execute();
            }
            catch (Exception)
            {
                if (command.InnerCommand.DownloadStream != null)
                {
                    // A failed start disposes the caller's stream here as well, so after an
                    // ERROR_REQUESTFAILED report the stream is no longer usable.
                    command.InnerCommand.DownloadStream.Dispose();
                }
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTFAILED);
            }
        }

        /// <summary>
        /// cat.cgiを使用したファイルの取得が完了した時のイベントハンドラです。
        /// </summary>
        /// <param name="sender">NasConnectionCommand</param>
        /// <param name="e">引数</param>
        private void File_Completed(object sender, EventArgs e)
        {
            NasConnectionCommand command = sender as NasConnectionCommand;
            try
            {
                WebAxsCatCommand cmd = (WebAxsCatCommand)command.InnerCommand;

                FileInfoItemViewModel item = (FileInfoItemViewModel)cmd.Param;
                if (cmd.Succeeded)
                {
                    // The item from Param is the payload, so the caller can match the finished
                    // download to its file.
                    command.OnNasConnectionFinished(true, "", item);
                }
                else
                {
                    cmd.DownloadStream.Dispose();
                    Command_CheckError(command);
                }
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTEXCEPTION);
            }
            finally
            {
                RemoveCommand(command);
            }
        }

        #endregion

        #region cat.cgi or thumbnail.cgi

        /// <summary>
        /// ファイルが実行できるようにコマンドをラップした汎用コンテナを取得します。
        /// </summary>
        /// <returns>ネットワーク接続コマンド</returns>
        public NasConnectionCommand Picture_GetCommand()
        {
            // The inner command type is fixed from the ShowOriginalImage setting when the wrapper
            // is made: the full file through the cat command when it is on, a thumbnail otherwise.
            // Changing the setting later does not affect a wrapper already created.
            if (App.Model.Settings.ShowOriginalImage)
            {
                return new NasConnectionCommand(Command_GetInstance<WebAxsCatCommand>());
            }
            else
            {
                return new NasConnectionCommand(Command_GetInstance<WebAxsThumbnailCommand>());
            }
        }

        /// <summary>
        /// cat.cgiもしくはthumbnail.cgiを使用してファイルの取得を開始します。
        /// </summary>
        /// <param name="command">ネットワーク接続コマンド</param>
        /// <param name="item">ファイル情報アイテム</param>
        /// <param name="stream">保存先</param>
        public void Picture_Execute(NasConnectionCommand command, FileInfoItemViewModel item, Stream stream)
        {
            try
            {
                // 完了イベントのデリゲートを登録
                command.RequestCompleted += new EventHandler(Picture_Completed);

                // Works through the base type because the inner command may be either kind. Shared
                // settings are applied once, and the type-specific path and size are set below.
                WebAxsCommandBase cmd = command.InnerCommand;
                cmd.UserAgent = App.Model.Config.ConnectionInfo.UserAgent;
                cmd.Timeout = App.Model.Config.ConnectionInfo.ConnectionTimeout;
                cmd.Cookie = _nasInfo.SessionCookie;
                cmd.AccessUrl = _accessUrl;

                cmd.DownloadStream = stream;
                cmd.Param = item;

                if (cmd is WebAxsThumbnailCommand)
                {
                    // サムネイル取得の場合
                    // RTMファームウェアVer3.30以降：サムネイル取得の配列に「3L」が削除
                    // 「3L」を取得した時は、コネクションエラー。
                    WebAxsThumbnailCommand thumbnailCmd = (WebAxsThumbnailCommand)cmd;
                    thumbnailCmd.Path = item.Path;
                    // Servers at Version 3.3 or above get 4L. Anything lower, including the
                    // default 0 before confirmation has run, gets 3L.
                    if (Version >= STANDARD_VERSION)
                    {
                        thumbnailCmd.ThumbnailSize = WebAxsThumbnailCommand.THUMBSIZE_4L;
                    }
                    else 
                    {
                        thumbnailCmd.ThumbnailSize = WebAxsThumbnailCommand.THUMBSIZE_3L;
                    }
                }
                else
                {
                    // Any inner command that is not a thumbnail command is cast to the cat type;
                    // Picture_GetCommand creates only these two.
                    WebAxsCatCommand catCmd = (WebAxsCatCommand)cmd;
                    catCmd.Path = item.Path;
                }

                AddCommand(command);
                // コネクションを開始する
                cmd.Execute();
            }
            catch (Exception)
            {
                // As in File_Execute, the caller's stream is disposed here when the request cannot
                // be started.
                if (command.InnerCommand.DownloadStream != null)
                {
                    command.InnerCommand.DownloadStream.Dispose();
                }
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTFAILED);
            }
        }

        /// <summary>
        /// cat.cgiもしくはthumbnail.cgiを使用したファイルの取得が完了した時のイベントハンドラです。
        /// </summary>
        /// <param name="sender">NasConnectionCommand</param>
        /// <param name="e">引数</param>
        private void Picture_Completed(object sender, EventArgs e)
        {
            NasConnectionCommand command = sender as NasConnectionCommand;
            try
            {
                WebAxsCommandBase cmd = command.InnerCommand;

                FileInfoItemViewModel item = (FileInfoItemViewModel)cmd.Param;
                if (cmd.Succeeded)
                {
                    // Success leaves the caller's stream open and returns the item as payload.
                    command.OnNasConnectionFinished(true, "", item);
                }
                else
                {
                    // On failure the caller's stream is disposed before classification, as in
                    // File_Completed.
                    cmd.DownloadStream.Dispose();
                    Command_CheckError(command);
                }
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTEXCEPTION);
            }
            finally
            {
                RemoveCommand(command);
            }
        }

        #endregion

        #region share.cgi

        /// <summary>
        /// 共有URLが取得できるようにコマンドをラップした汎用コンテナを取得します。
        /// </summary>
        /// <returns>ネットワーク接続コマンド</returns>
        public NasConnectionCommand SharedUrl_GetCommand()
        {
            return new NasConnectionCommand(Command_GetInstance<WebAxsShareCommand>());
        }

        /// <summary>
        /// share.cgiを使用して共有URLの取得を開始します。
        /// </summary>
        /// <param name="command">ネットワーク接続コマンド</param>
        /// <param name="item">ファイル情報アイテム</param>
        /// <param name="ttl">ダウンロード可能回数</param>
        public void SharedUrl_Execute(NasConnectionCommand command, FileInfoItemViewModel item, int ttl)
        {
            try
            {
                // 完了イベントのデリゲートを登録
                command.RequestCompleted += new EventHandler(SharedUrl_Completed);

                WebAxsShareCommand cmd = (WebAxsShareCommand)command.InnerCommand;
                cmd.UserAgent = App.Model.Config.ConnectionInfo.UserAgent;
                cmd.Timeout = App.Model.Config.ConnectionInfo.ConnectionTimeout;
                cmd.Cookie = _nasInfo.SessionCookie;
                cmd.AccessUrl = _accessUrl;

                cmd.Path = item.Path;
                // Ttl is passed through unchanged, with no range check in this method.
                cmd.Ttl = ttl;
                cmd.Param = item;

                AddCommand(command);
                // コネクションを開始する
                cmd.Execute();
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTFAILED);
            }
        }

        /// <summary>
        /// share.cgiを使用した共有URLの取得が完了した時のイベントハンドラです。
        /// </summary>
        /// <param name="sender">NasConnectionCommand</param>
        /// <param name="e">引数</param>
        private void SharedUrl_Completed(object sender, EventArgs e)
        {
            NasConnectionCommand command = sender as NasConnectionCommand;
            try
            {
                WebAxsShareCommand cmd = (WebAxsShareCommand)command.InnerCommand;

                FileInfoItemViewModel item = (FileInfoItemViewModel)cmd.Param;
                if (cmd.Succeeded)
                {
                    // On success the response body text is the message, and the item is the
                    // payload.
                    command.OnNasConnectionFinished(true, cmd.DownloadString, item);
                }
                else
                {
                    Command_CheckError(command);
                }
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTEXCEPTION);
            }
            finally
            {
                RemoveCommand(command);
            }
        }

        #endregion

        #region location.cgi

        /// <summary>
        /// 実URLが取得できるようにコマンドをラップした汎用コンテナを取得します。
        /// </summary>
        /// <returns>ネットワーク接続コマンド</returns>
        public NasConnectionCommand Location_GetCommand()
        {
            return new NasConnectionCommand(Command_GetInstance<WebAxsLocationCommand>());
        }

        /// <summary>
        /// location.cgiを使用して実URLの取得を開始します。
        /// </summary>
        /// <param name="command">ネットワーク接続コマンド</param>
        /// <param name="item">ファイル情報アイテム</param>
        public void Location_Execute(NasConnectionCommand command, FileInfoItemViewModel item)
        {
            try
            {
                // 完了イベントのデリゲートを登録
                command.RequestCompleted += new EventHandler(Location_Completed);

                WebAxsLocationCommand cmd = (WebAxsLocationCommand)command.InnerCommand;
                cmd.UserAgent = App.Model.Config.ConnectionInfo.UserAgent;
                cmd.Timeout = App.Model.Config.ConnectionInfo.ConnectionTimeout;

                // This request goes to the item's own Url rather than _accessUrl, and no session
                // cookie is set for it.
                cmd.AccessUrl = item.Url;
                cmd.Param = item;

                AddCommand(command);
                // コネクションを開始する
                cmd.Execute();
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTFAILED);
            }
        }

        /// <summary>
        /// location.cgiを使用した実URLの取得が完了した時のイベントハンドラです。
        /// </summary>
        /// <param name="sender">NasConnectionCommand</param>
        /// <param name="e">引数</param>
        private void Location_Completed(object sender, EventArgs e)
        {
            NasConnectionCommand command = sender as NasConnectionCommand;
            try
            {
                WebAxsLocationCommand cmd = (WebAxsLocationCommand)command.InnerCommand;

                FileInfoItemViewModel item = (FileInfoItemViewModel)cmd.Param;
                if (cmd.Succeeded)
                {
                    // The response URI, not the body, is the result, passed as the message string
                    // with the item as payload.
                    command.OnNasConnectionFinished(true, cmd.ResponseUri.ToString(), item);
                }
                else
                {
                    Command_CheckError(command);
                }
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTEXCEPTION);
            }
            finally
            {
                RemoveCommand(command);
            }
        }

        #endregion

        #region login.cgi

        /// <summary>
        /// ログイン処理が実行できるようにコマンドをラップした汎用コンテナを取得します。
        /// </summary>
        /// <returns>ネットワーク接続コマンド</returns>
        public NasConnectionCommand Login_GetCommand()
        {
            return new NasConnectionCommand(Command_GetInstance<WebAxsLoginCommand>());
        }

        /// <summary>
        /// login.cgiを使用してログイン処理を開始します。
        /// </summary>
        /// <param name="command">ネットワーク接続コマンド</param>
        /// <param name="user">ユーザー名</param>
        /// <param name="password">パスワード</param>
        public void Login_Execute(NasConnectionCommand command, string user, string password)
        {
            try
            {
                // 完了イベントのデリゲートを登録
                command.RequestCompleted += new EventHandler(Login_Completed);

                WebAxsLoginCommand cmd = (WebAxsLoginCommand)command.InnerCommand;
                cmd.UserAgent = App.Model.Config.ConnectionInfo.UserAgent;
                cmd.Timeout = App.Model.Config.ConnectionInfo.ConnectionTimeout;
                // セッションCookieは常に未作成にする
                cmd.CookieContainer = new CookieContainer();
                cmd.AccessUrl = _accessUrl;

                // No cookie from _nasInfo is used here, and the user name and password go only to
                // the inner command; this class keeps neither.
                cmd.User = user;
                cmd.Password = password;

                AddCommand(command);
                // コネクションを開始する
                cmd.Execute();
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTFAILED);
            }
        }

        /// <summary>
        /// login.cgiを使用したログイン処理が完了した時のイベントハンドラです。
        /// </summary>
        /// <param name="sender">NasConnectionCommand</param>
        /// <param name="e">引数</param>
        private void Login_Completed(object sender, EventArgs e)
        {
            NasConnectionCommand command = sender as NasConnectionCommand;
            try
            {
                WebAxsLoginCommand cmd = (WebAxsLoginCommand)command.InnerCommand;
                if (cmd.Succeeded)
                {
                    // Success reports only the flag. This handler does not read a cookie back into
                    // _nasInfo.
                    command.OnNasConnectionFinished(true);
                }
                else
                {
                    Command_CheckError(command);
                }
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTEXCEPTION);
            }
            finally
            {
                RemoveCommand(command);
            }
        }

        #endregion

        #region logout.cgi

        /// <summary>
        /// ログアウト処理が実行できるようにコマンドをラップした汎用コンテナを取得します。
        /// </summary>
        /// <returns>ネットワーク接続コマンド</returns>
        public NasConnectionCommand Logout_GetCommand()
        {
            return new NasConnectionCommand(Command_GetInstance<WebAxsLogoutCommand>());
        }

        /// <summary>
        /// logout.cgiを使用してログアウト処理を開始します。
        /// </summary>
        /// <param name="command">ネットワーク接続コマンド</param>
        public void Logout_Execute(NasConnectionCommand command)
        {
            try
            {
                // 完了イベントのデリゲートを登録
                command.RequestCompleted += new EventHandler(Logout_Completed);

                WebAxsLogoutCommand cmd = (WebAxsLogoutCommand)command.InnerCommand;
                cmd.UserAgent = App.Model.Config.ConnectionInfo.UserAgent;
                cmd.Timeout = App.Model.Config.ConnectionInfo.ConnectionTimeout;
                // Sends the current session cookie; Logout_Completed does not clear SessionCookie
                // afterward.
                cmd.Cookie = _nasInfo.SessionCookie;
                cmd.AccessUrl = _accessUrl;

                AddCommand(command);
                // コネクションを開始する
                cmd.Execute();
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTFAILED);
            }
        }

        /// <summary>
        /// logout.cgiを使用したログアウト処理が完了した時のイベントハンドラです。
        /// </summary>
        /// <param name="sender">NasConnectionCommand</param>
        /// <param name="e">引数</param>
        private void Logout_Completed(object sender, EventArgs e)
        {
            NasConnectionCommand command = sender as NasConnectionCommand;
            try
            {
                WebAxsLogoutCommand cmd = (WebAxsLogoutCommand)command.InnerCommand;
                if (cmd.Succeeded)
                {
                    command.OnNasConnectionFinished(true);
                }
                else
                {
                    Command_CheckError(command);
                }
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTEXCEPTION);
            }
            finally
            {
                RemoveCommand(command);
            }
        }

        #endregion

        #region cp.cgi

        /// <summary>
        /// ファイル・フォルダの複製が実行できるようにコマンドをラップした汎用コンテナを取得します。
        /// </summary>
        /// <returns>ネットワーク接続コマンド</returns>
        public NasConnectionCommand Copy_GetCommand()
        {
            return new NasConnectionCommand(Command_GetInstance<WebAxsCpCommand>());
        }

        /// <summary>
        /// cp.cgiを使用してファイル・フォルダの複製を開始します。
        /// </summary>
        /// <param name="command">ネットワーク接続コマンド</param>
        /// <param name="srcPaths">リストア元パスのリスト</param>
        /// <param name="dstPath">リストア先パス</param>
        public void Copy_Execute(NasConnectionCommand command, List<string> srcPaths, string dstPath)
        {
            try
            {
                // 完了イベントのデリゲートを登録
                command.RequestCompleted += new EventHandler(Copy_Completed);

                WebAxsCpCommand cmd = (WebAxsCpCommand)command.InnerCommand;
                cmd.UserAgent = App.Model.Config.ConnectionInfo.UserAgent;
                cmd.Timeout = App.Model.Config.ConnectionInfo.ConnectionTimeout;
                cmd.Cookie = _nasInfo.SessionCookie;
                cmd.AccessUrl = _accessUrl;

                // Paths are handed to the inner command without checks here. A server reply such
                // as copying a folder into itself comes back as body text, which
                // Command_CheckError maps to ERROR_CANNOTCOPYITSELF.
                cmd.SrcPaths = srcPaths;
                cmd.DstPath = dstPath;

                AddCommand(command);
                // コネクションを開始する
                cmd.Execute();
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTFAILED);
            }
        }

        /// <summary>
        /// cp.cgiを使用したファイル・フォルダの複製処理が完了した時のイベントハンドラです。
        /// </summary>
        /// <param name="sender">NasConnectionCommand</param>
        /// <param name="e">引数</param>
        private void Copy_Completed(object sender, EventArgs e)
        {
            NasConnectionCommand command = sender as NasConnectionCommand;
            try
            {
                WebAxsCpCommand cmd = (WebAxsCpCommand)command.InnerCommand;
                if (cmd.Succeeded)
                {
                    // Success carries neither a message nor a payload, as in the move, delete,
                    // folder and purge handlers.
                    command.OnNasConnectionFinished(true);
                }
                else
                {
                    Command_CheckError(command);
                }
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTEXCEPTION);
            }
            finally
            {
                RemoveCommand(command);
            }
        }

        #endregion

        #region mv.cgi

        /// <summary>
        /// ファイル・フォルダの移動が実行できるようにコマンドをラップした汎用コンテナを取得します。
        /// </summary>
        /// <returns>ネットワーク接続コマンド</returns>
        public NasConnectionCommand Move_GetCommand()
        {
            return new NasConnectionCommand(Command_GetInstance<WebAxsMvCommand>());
        }

        /// <summary>
        /// mv.cgiを使用してファイル・フォルダの移動を開始します。
        /// </summary>
        /// <param name="command">ネットワーク接続コマンド</param>
        /// <param name="srcPaths">リストア元パスのリスト</param>
        /// <param name="dstPath">リストア先パス</param>
        public void Move_Execute(NasConnectionCommand command, List<string> srcPaths, string dstPath)
        {
            try
            {
                // 完了イベントのデリゲートを登録
                command.RequestCompleted += new EventHandler(Move_Completed);

                WebAxsMvCommand cmd = (WebAxsMvCommand)command.InnerCommand;
                cmd.UserAgent = App.Model.Config.ConnectionInfo.UserAgent;
                cmd.Timeout = App.Model.Config.ConnectionInfo.ConnectionTimeout;
                cmd.Cookie = _nasInfo.SessionCookie;
                cmd.AccessUrl = _accessUrl;

                // As with copy, a server reply about moving into itself is mapped by
                // Command_CheckError to ERROR_CANNOTMOVEITSELF.
                cmd.SrcPaths = srcPaths;
                cmd.DstPath = dstPath;

                AddCommand(command);
                // コネクションを開始する
                cmd.Execute();
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTFAILED);
            }
        }

        /// <summary>
        /// mv.cgiを使用したファイル・フォルダの移動処理が完了した時のイベントハンドラです。
        /// </summary>
        /// <param name="sender">NasConnectionCommand</param>
        /// <param name="e">引数</param>
        private void Move_Completed(object sender, EventArgs e)
        {
            NasConnectionCommand command = sender as NasConnectionCommand;
            try
            {
                WebAxsMvCommand cmd = (WebAxsMvCommand)command.InnerCommand;
                if (cmd.Succeeded)
                {
                    command.OnNasConnectionFinished(true);
                }
                else
                {
                    Command_CheckError(command);
                }
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTEXCEPTION);
            }
            finally
            {
                RemoveCommand(command);
            }
        }

        #endregion

        #region rm.cgi

        /// <summary>
        /// ファイル・フォルダの削除が実行できるようにコマンドをラップした汎用コンテナを取得します。
        /// </summary>
        /// <returns>ネットワーク接続コマンド</returns>
        public NasConnectionCommand Delete_GetCommand()
        {
            return new NasConnectionCommand(Command_GetInstance<WebAxsRmCommand>());
        }

        /// <summary>
        /// rm.cgiを使用してファイル・フォルダの削除を開始します。
        /// </summary>
        /// <param name="command">ネットワーク接続コマンド</param>
        /// <param name="path">フォルダ名</param>
        public void Delete_Execute(NasConnectionCommand command, string path)
        {
            try
            {
                // 完了イベントのデリゲートを登録
                command.RequestCompleted += new EventHandler(Delete_Completed);

                WebAxsRmCommand cmd = (WebAxsRmCommand)command.InnerCommand;
                cmd.UserAgent = App.Model.Config.ConnectionInfo.UserAgent;
                cmd.Timeout = App.Model.Config.ConnectionInfo.ConnectionTimeout;
                cmd.Cookie = _nasInfo.SessionCookie;
                cmd.AccessUrl = _accessUrl;

                // One path per request; unlike copy and move, this command takes no list.
                cmd.Path = path;

                AddCommand(command);
                // コネクションを開始する
                cmd.Execute();
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTFAILED);
            }
        }

        /// <summary>
        /// rm.cgiを使用したファイル・フォルダの削除処理が完了した時のイベントハンドラです。
        /// </summary>
        /// <param name="sender">NasConnectionCommand</param>
        /// <param name="e">引数</param>
        private void Delete_Completed(object sender, EventArgs e)
        {
            NasConnectionCommand command = sender as NasConnectionCommand;
            try
            {
                WebAxsRmCommand cmd = (WebAxsRmCommand)command.InnerCommand;
                if (cmd.Succeeded)
                {
                    command.OnNasConnectionFinished(true);
                }
                else
                {
                    Command_CheckError(command);
                }
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTEXCEPTION);
            }
            finally
            {
                RemoveCommand(command);
            }
        }

        #endregion

        #region mkdir.cgi

        /// <summary>
        /// フォルダ作成が実行できるようにコマンドをラップした汎用コンテナを取得します。
        /// </summary>
        /// <returns>ネットワーク接続コマンド</returns>
        public NasConnectionCommand AddFolder_GetCommand()
        {
            return new NasConnectionCommand(Command_GetInstance<WebAxsMkDirCommand>());
        }

        /// <summary>
        /// mkdir.cgiを使用してフォルダ作成を開始します。
        /// </summary>
        /// <param name="command">ネットワーク接続コマンド</param>
        /// <param name="path">フォルダ名</param>
        public void AddFolder_Execute(NasConnectionCommand command, string path)
        {
            try
            {
                // 完了イベントのデリゲートを登録
                command.RequestCompleted += new EventHandler(AddFolder_Completed);

                WebAxsMkDirCommand cmd = (WebAxsMkDirCommand)command.InnerCommand;
                cmd.UserAgent = App.Model.Config.ConnectionInfo.UserAgent;
                cmd.Timeout = App.Model.Config.ConnectionInfo.ConnectionTimeout;
                cmd.Cookie = _nasInfo.SessionCookie;
                cmd.AccessUrl = _accessUrl;

                // Server error text for a failed create, such as an invalid name, is classified by
                // Command_CheckError like any other request.
                cmd.Path = path;

                AddCommand(command);
                // コネクションを開始する
                cmd.Execute();
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTFAILED);
            }
        }

        /// <summary>
        /// mkdir.cgiを使用したフォルダの作成処理が完了した時のイベントハンドラです。
        /// </summary>
        /// <param name="sender">NasConnectionCommand</param>
        /// <param name="e">引数</param>
        private void AddFolder_Completed(object sender, EventArgs e)
        {
            NasConnectionCommand command = sender as NasConnectionCommand;
            try
            {
                WebAxsMkDirCommand cmd = (WebAxsMkDirCommand)command.InnerCommand;
                if (cmd.Succeeded)
                {
                    command.OnNasConnectionFinished(true);
                }
                else
                {
                    Command_CheckError(command);
                }
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTEXCEPTION);
            }
            finally
            {
                RemoveCommand(command);
            }
        }

        #endregion

        #region purge.cgi

        /// <summary>
        /// サムネイル更新が実行できるようにコマンドをラップした汎用コンテナを取得します。
        /// </summary>
        /// <returns>ネットワーク接続コマンド</returns>
        public NasConnectionCommand RefreshThumb_GetCommand()
        {
            return new NasConnectionCommand(Command_GetInstance<WebAxsPurgeCommand>());
        }

        /// <summary>
        /// purge.cgiを使用してサムネイル更新を開始します。
        /// </summary>
        /// <param name="command">ネットワーク接続コマンド</param>
        /// <param name="path">フォルダ名</param>
        public void RefreshThumb_Execute(NasConnectionCommand command, string path)
        {
            try
            {
                // 完了イベントのデリゲートを登録
                command.RequestCompleted += new EventHandler(RefreshThumb_Completed);

                WebAxsPurgeCommand cmd = (WebAxsPurgeCommand)command.InnerCommand;
                cmd.UserAgent = App.Model.Config.ConnectionInfo.UserAgent;
                cmd.Timeout = App.Model.Config.ConnectionInfo.ConnectionTimeout;
                cmd.Cookie = _nasInfo.SessionCookie;
                cmd.AccessUrl = _accessUrl;

                cmd.Path = path;
                // The target type is fixed to TARGETTYPE_THUMBNAIL, so this request only names
                // thumbnails as the purge target for the path.
                cmd.TargetType = WebAxsPurgeCommand.TARGETTYPE_THUMBNAIL;

                AddCommand(command);
                // コネクションを開始する
                cmd.Execute();
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTFAILED);
            }
        }

        /// <summary>
        /// purge.cgiを使用したサムネイル更新処理が完了した時のイベントハンドラです。
        /// </summary>
        /// <param name="sender">NasConnectionCommand</param>
        /// <param name="e">引数</param>
        private void RefreshThumb_Completed(object sender, EventArgs e)
        {
            NasConnectionCommand command = sender as NasConnectionCommand;
            try
            {
                WebAxsPurgeCommand cmd = (WebAxsPurgeCommand)command.InnerCommand;
                if (cmd.Succeeded)
                {
                    command.OnNasConnectionFinished(true);
                }
                else
                {
                    Command_CheckError(command);
                }
            }
            catch (Exception)
            {
                // 例外
                command.OnNasConnectionFinished(false, AppResources.ERROR_REQUESTEXCEPTION);
            }
            finally
            {
                RemoveCommand(command);
            }
        }

        #endregion

        #region Dispose

        /// <summary>
        /// 管理されているリソースを破棄します。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合はtrue、アンマネージド リソースのみを解放する場合はfalse</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls no-ops.
            if (!_disposed)
            {
                // Only a call with true closes the event and disposes the inner commands; a call
                // with false just drops the references below.
                if (disposing)
                {
                    if (_cmdListEmptyEvent != null)
                    {
                        _cmdListEmptyEvent.Close();
                    }
                    if (_cmdList != null)
                    {
                        foreach (NasConnectionCommand command in _cmdList)
                        {
                            // Inner commands still listed are disposed directly, without going
                            // through Abort or their completion handlers, and the list is then
                            // cleared.
                            command.InnerCommand.Dispose();
                        }
                        _cmdList.Clear();
                    }
                }
                _cmdListEmptyEvent = null;
                _cmdList = null;
                _disposed = true;
            }
        }

        /// <summary>
        /// 管理されているリソースを破棄します。
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The class declares no finalizer, so SuppressFinalize matters only for a derived
            // class that adds one.
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
