namespace WebAxsW.Resources {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WebAxsW.Resources.AppResources", typeof(AppResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての リソース検索に対し現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   「フォルダー追加」(=フォルダー追加) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string APPTITLE_ADDFOLDER {
            get {
                return ResourceManager.GetString("APPTITLE_ADDFOLDER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「Copyright」(=Copyright) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string APPTITLE_COPYRIGHT {
            get {
                return ResourceManager.GetString("APPTITLE_COPYRIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「保存期間」(=保存期間) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string APPTITLE_EXPIRES {
            get {
                return ResourceManager.GetString("APPTITLE_EXPIRES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「Bu126-web-ax」(=Bu126-web-ax) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string APPTITLE_MAIN {
            get {
                return ResourceManager.GetString("APPTITLE_MAIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「NAS情報一覧」(=NAS情報一覧) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string APPTITLE_NASINFO {
            get {
                return ResourceManager.GetString("APPTITLE_NASINFO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「リネーム」(=リネーム) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string APPTITLE_RENAME {
            get {
                return ResourceManager.GetString("APPTITLE_RENAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「設定」(=設定) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string APPTITLE_SETTINGS {
            get {
                return ResourceManager.GetString("APPTITLE_SETTINGS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「以下の共有フォルダへのアクセスを許可します。
        /// </summary>
        public static string BODY_SHAREDURLMAIL1 {
            get {
                return ResourceManager.GetString("BODY_SHAREDURLMAIL1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「その他ご不明な点はNASにお問い合わせください。」(=その他ご不明な点はNASにお問い合わせください。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BODY_SHAREDURLMAIL2 {
            get {
                return ResourceManager.GetString("BODY_SHAREDURLMAIL2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「{0}
        ///」(=写真・音楽・動画への共有URL
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BODY_SHAREDURLMAIL3 {
            get {
                return ResourceManager.GetString("BODY_SHAREDURLMAIL3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「キャンセル」(=キャンセル) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BUTTON_CANCEL {
            get {
                return ResourceManager.GetString("BUTTON_CANCEL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「複製」(=複製) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BUTTON_COPY {
            get {
                return ResourceManager.GetString("BUTTON_COPY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「著作権」(=著作権) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BUTTON_COPYRIGHT {
            get {
                return ResourceManager.GetString("BUTTON_COPYRIGHT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「削除」(=削除) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BUTTON_DELETE {
            get {
                return ResourceManager.GetString("BUTTON_DELETE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「完了」(=完了) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BUTTON_DONE {
            get {
                return ResourceManager.GetString("BUTTON_DONE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「編集」(=編集) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BUTTON_EDIT {
            get {
                return ResourceManager.GetString("BUTTON_EDIT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ヘルプ」(=ヘルプ) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BUTTON_HELP {
            get {
                return ResourceManager.GetString("BUTTON_HELP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「アイコン」(=アイコン) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BUTTON_ICONVIEW {
            get {
                return ResourceManager.GetString("BUTTON_ICONVIEW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「リスト」(=リスト) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BUTTON_LISTVIEW {
            get {
                return ResourceManager.GetString("BUTTON_LISTVIEW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ログイン」(=ログイン) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BUTTON_LOGIN {
            get {
                return ResourceManager.GetString("BUTTON_LOGIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「移動」(=移動) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BUTTON_MOVE {
            get {
                return ResourceManager.GetString("BUTTON_MOVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「NAS情報新規追加」(=NAS情報新規追加) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BUTTON_NEW {
            get {
                return ResourceManager.GetString("BUTTON_NEW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「貼り付け」(=貼り付け) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BUTTON_PASTE {
            get {
                return ResourceManager.GetString("BUTTON_PASTE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「リネーム」(=リネーム) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BUTTON_RENAME {
            get {
                return ResourceManager.GetString("BUTTON_RENAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「保存」(=保存) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BUTTON_SAVE {
            get {
                return ResourceManager.GetString("BUTTON_SAVE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「共有URL」(=共有URL) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BUTTON_SHARE {
            get {
                return ResourceManager.GetString("BUTTON_SHARE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「スライドショー」(=スライドショー) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BUTTON_SLIDESHOW {
            get {
                return ResourceManager.GetString("BUTTON_SLIDESHOW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「上へ」(=上へ) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string BUTTON_UP {
            get {
                return ResourceManager.GetString("BUTTON_UP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「削除」(=削除) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CAPTION_DELETE {
            get {
                return ResourceManager.GetString("CAPTION_DELETE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「エラー」(=エラー) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CAPTION_ERROR {
            get {
                return ResourceManager.GetString("CAPTION_ERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「情報」(=情報) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CAPTION_INFORMATION {
            get {
                return ResourceManager.GetString("CAPTION_INFORMATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「通知」(=通知) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CAPTION_NOTICE {
            get {
                return ResourceManager.GetString("CAPTION_NOTICE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「入力チェック」(=入力チェック) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CAPTION_VALIDATION {
            get {
                return ResourceManager.GetString("CAPTION_VALIDATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「オフ」(=オフ) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CONTENT_OFF {
            get {
                return ResourceManager.GetString("CONTENT_OFF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「オン」(=オン) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string CONTENT_ON {
            get {
                return ResourceManager.GetString("CONTENT_ON", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「規定のリンク共有フォルダ名は「LinkShareFolder」です。
        /// </summary>
        public static string ERROR_BUFFALONASNAME {
            get {
                return ResourceManager.GetString("ERROR_BUFFALONASNAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「複製アイテムと複製先は同一ではありません。」(=複製アイテムと複製先は同一ではありません。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_CANNOTCOPYITSELF {
            get {
                return ResourceManager.GetString("ERROR_CANNOTCOPYITSELF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「移動アイテムと移動先は同一ではありません。」(=移動アイテムと移動先は同一ではありません。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_CANNOTMOVEITSELF {
            get {
                return ResourceManager.GetString("ERROR_CANNOTMOVEITSELF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「移動／複製先が存在していません。」(=移動／複製先が存在していません。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_DESTNOTEXIST {
            get {
                return ResourceManager.GetString("ERROR_DESTNOTEXIST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「移動／複製先がフォルダではありません。」(=移動／複製先がフォルダではありません。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_DESTNOTFOLDER {
            get {
                return ResourceManager.GetString("ERROR_DESTNOTFOLDER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ディスク使用の上限数を超えました。」(=ディスク使用の上限数を超えました。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_DISKQUOTAEXCEEDED {
            get {
                return ResourceManager.GetString("ERROR_DISKQUOTAEXCEEDED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「同名ファイルが存在します。」(=同名ファイルが存在します。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_FILEEXISTS {
            get {
                return ResourceManager.GetString("ERROR_FILEEXISTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「要求されたフォーマットはサポートされていません。」(=要求されたフォーマットはサポートされていません。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_FORMATNOTSUPPORTED {
            get {
                return ResourceManager.GetString("ERROR_FORMATNOTSUPPORTED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「https通信は未サポートです。」(=https通信は未サポートです。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_HTTPSNOTSUPPORTED {
            get {
                return ResourceManager.GetString("ERROR_HTTPSNOTSUPPORTED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「規定のリンク共有フォルダ名が指定されていません。
        /// </summary>
        public static string ERROR_INVALIDBUFFALONASNAME {
            get {
                return ResourceManager.GetString("ERROR_INVALIDBUFFALONASNAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ファイル名が正しくありません。」(=ファイル名が正しくありません。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_INVALIDFILENAME {
            get {
                return ResourceManager.GetString("ERROR_INVALIDFILENAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ログイン認証に失敗しました。」(=ログイン認証に失敗しました。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_LOGINFAILED {
            get {
                return ResourceManager.GetString("ERROR_LOGINFAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「サポートされていないメソッドです。」(=サポートされていないメソッドです。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_METHODNOTALLOWED {
            get {
                return ResourceManager.GetString("ERROR_METHODNOTALLOWED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「移動／複製先に同名ファイルが存在しています。」(=移動／複製先に同名ファイルが存在しています。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_MISSINGDESTFILE {
            get {
                return ResourceManager.GetString("ERROR_MISSINGDESTFILE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ファイルが存在しません。」(=ファイルが存在しません。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_MISSINGFILE {
            get {
                return ResourceManager.GetString("ERROR_MISSINGFILE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「NAS情報が存在しません。」(=NAS情報が存在しません。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_NASNOTFOUND {
            get {
                return ResourceManager.GetString("ERROR_NASNOTFOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ネットワークに接続できません。」(=ネットワークに接続できません。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_NETWORKOFFLINE {
            get {
                return ResourceManager.GetString("ERROR_NETWORKOFFLINE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「指定したNASにつなげられませんでした。」(=指定したNASにつなげられませんでした。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_NOCONNECTION {
            get {
                return ResourceManager.GetString("ERROR_NOCONNECTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「NASの空き容量がありません。
        ///NASの不要な
        ///ファイルを削除してください。」(=NASの空き容量がありません。
        ///NASの不要な
        ///ファイルを削除してください。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_NOSPACE {
            get {
                return ResourceManager.GetString("ERROR_NOSPACE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「指定されたファイルもしくはフォルダが存在しません。」(=指定されたファイルもしくはフォルダが存在しません。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_NOSUCHFILEORFOLDER {
            get {
                return ResourceManager.GetString("ERROR_NOSUCHFILEORFOLDER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「指定されたフォルダは存在しません。」(=指定されたフォルダは存在しません。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_NOSUCHFOLDER {
            get {
                return ResourceManager.GetString("ERROR_NOSUCHFOLDER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「対象が見つかりません。」(=対象が見つかりません。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_NOTFOUND {
            get {
                return ResourceManager.GetString("ERROR_NOTFOUND", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「指定された項目がファイルではありません。」(=指定された項目がファイルではありません。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_NOTPLAINFILE {
            get {
                return ResourceManager.GetString("ERROR_NOTPLAINFILE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「未サポートのNASです。
        ///サポート状況については
        ///ご確認ください。」(=未サポートのNASです。
        ///サポート状況については
        ///ご確認ください。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_NOTSUPPORTEDCONFIG {
            get {
                return ResourceManager.GetString("ERROR_NOTSUPPORTEDCONFIG", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「リクエスト パラメータ書式が正しくありません。」(=リクエスト パラメータ書式が正しくありません。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_PARSEFAILED {
            get {
                return ResourceManager.GetString("ERROR_PARSEFAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ファイルが使用されているため、操作できません。」(=ファイルが使用されているため、操作できません。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_PERMISSIONDENIED {
            get {
                return ResourceManager.GetString("ERROR_PERMISSIONDENIED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「リクエスト処理がキャンセルされました。」(=リクエスト処理がキャンセルされました。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_REQUESTCANCELED {
            get {
                return ResourceManager.GetString("ERROR_REQUESTCANCELED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「NASからのリクエストの処理でエラーが発生しました。」(=NASからのリクエストの処理でエラーが発生しました。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_REQUESTERROR {
            get {
                return ResourceManager.GetString("ERROR_REQUESTERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「要求された動作の処理中に内部エラーが発生しました。」(=要求された動作の処理中に内部エラーが発生しました。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_REQUESTEXCEPTION {
            get {
                return ResourceManager.GetString("ERROR_REQUESTEXCEPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「NASへのリクエストが失敗しました。」(=NASへのリクエストが失敗しました。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_REQUESTFAILED {
            get {
                return ResourceManager.GetString("ERROR_REQUESTFAILED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「NASからのレスポンスの受信に失敗しました。」(=NASからのレスポンスの受信に失敗しました。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_REQUESTTIMEDOUT {
            get {
                return ResourceManager.GetString("ERROR_REQUESTTIMEDOUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「セッションがタイムアウトしました。」(=セッションがタイムアウトしました。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_SESSIONTIMEDOUT {
            get {
                return ResourceManager.GetString("ERROR_SESSIONTIMEDOUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「サポートされていないリクエストです。」(=サポートされていないリクエストです。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_SYNTAXERROR {
            get {
                return ResourceManager.GetString("ERROR_SYNTAXERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「NASからのレスポンスを受信出来ませんでした。」(=NASからのレスポンスを受信出来ませんでした。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_THEREQUESTTIMEDOUT {
            get {
                return ResourceManager.GetString("ERROR_THEREQUESTTIMEDOUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「サポートされないファイル種別です。」(=サポートされないファイル種別です。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_UNSUPPORTEDTYPE {
            get {
                return ResourceManager.GetString("ERROR_UNSUPPORTEDTYPE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「サポートされないリクエストバージョンです。」(=サポートされないリクエストバージョンです。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string ERROR_UNSUPPORTEDVERSION {
            get {
                return ResourceManager.GetString("ERROR_UNSUPPORTEDVERSION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「[{0}]」(=[{0}]) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string FORMAT_SELECTED {
            get {
                return ResourceManager.GetString("FORMAT_SELECTED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「アプリの情報」(=アプリの情報) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LABEL_ABOUT {
            get {
                return ResourceManager.GetString("LABEL_ABOUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「アクセス情報」(=アクセス情報) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LABEL_ACCESSINFO {
            get {
                return ResourceManager.GetString("LABEL_ACCESSINFO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「アクセスURL」(=アクセスURL) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LABEL_ACCESSURL {
            get {
                return ResourceManager.GetString("LABEL_ACCESSURL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「起動時自動ログイン」(=起動時自動ログイン) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LABEL_AUTOLOGIN {
            get {
                return ResourceManager.GetString("LABEL_AUTOLOGIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「接続中」(=接続中) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LABEL_CONNECTING {
            get {
                return ResourceManager.GetString("LABEL_CONNECTING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「Screen Lock解除オプション」(=Screen Lock解除オプション) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LABEL_DISABLEAUTOLOCK {
            get {
                return ResourceManager.GetString("LABEL_DISABLEAUTOLOCK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「保存期間」(=保存期間) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LABEL_EXPIRES {
            get {
                return ResourceManager.GetString("LABEL_EXPIRES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ファイル」(=ファイル) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LABEL_FILE {
            get {
                return ResourceManager.GetString("LABEL_FILE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ファイルサイズ制限」(=ファイルサイズ制限) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LABEL_FILESIZELIMIT {
            get {
                return ResourceManager.GetString("LABEL_FILESIZELIMIT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「機種ID」(=機種ID) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LABEL_NASICON {
            get {
                return ResourceManager.GetString("LABEL_NASICON", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「NAS名」(=NAS名) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LABEL_NASNAME {
            get {
                return ResourceManager.GetString("LABEL_NASNAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「パスワード」(=パスワード) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LABEL_PASSWORD {
            get {
                return ResourceManager.GetString("LABEL_PASSWORD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ログイン情報の保存」(=ログイン情報の保存) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LABEL_SAVELOGIN {
            get {
                return ResourceManager.GetString("LABEL_SAVELOGIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「パスワードの記憶」(=パスワードの記憶) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LABEL_SAVEPASSWORD {
            get {
                return ResourceManager.GetString("LABEL_SAVEPASSWORD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「オリジナル画像を表示」(=オリジナル画像を表示) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LABEL_SHOWORIGINALIMAGE {
            get {
                return ResourceManager.GetString("LABEL_SHOWORIGINALIMAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「スライドショー表示」(=スライドショー表示) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LABEL_SLIDESHOW {
            get {
                return ResourceManager.GetString("LABEL_SLIDESHOW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「スライドショーの表示間隔」(=スライドショーの表示間隔) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LABEL_SLIDESHOWINTERVAL {
            get {
                return ResourceManager.GetString("LABEL_SLIDESHOWINTERVAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ユーザ名」(=ユーザ名) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LABEL_USER {
            get {
                return ResourceManager.GetString("LABEL_USER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「バージョン」(=バージョン) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string LABEL_VERSION {
            get {
                return ResourceManager.GetString("LABEL_VERSION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「フォルダ新規追加」(=フォルダ新規追加) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MENU_ADDFOLDER {
            get {
                return ResourceManager.GetString("MENU_ADDFOLDER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「送信機能を有効にする」(=送信機能を有効にする) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MENU_FEEDBACK {
            get {
                return ResourceManager.GetString("MENU_FEEDBACK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ログイン」(=ログイン) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MENU_LOGIN {
            get {
                return ResourceManager.GetString("MENU_LOGIN", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ログアウト」(=ログアウト) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MENU_LOGOUT {
            get {
                return ResourceManager.GetString("MENU_LOGOUT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「サムネイル更新」(=サムネイル更新) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MENU_REFRESHTHUMB {
            get {
                return ResourceManager.GetString("MENU_REFRESHTHUMB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「フォトライブラリーに保存」(=フォトライブラリーに保存) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MENU_SAVEIMAGE {
            get {
                return ResourceManager.GetString("MENU_SAVEIMAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「localName」(=localName) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string MENU_SETTINGS {
            get {
                return ResourceManager.GetString("MENU_SETTINGS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「制限装置によりダウンロードできません。」(=制限装置によりダウンロードできません。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string NOTICE_FILESIZELIMIT {
            get {
                return ResourceManager.GetString("NOTICE_FILESIZELIMIT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「一定サイズ超のファイルを非表示に設定」(=一定サイズ超のファイルを非表示に設定) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string NOTICE_OVERLIMITALL {
            get {
                return ResourceManager.GetString("NOTICE_OVERLIMITALL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「一定サイズ超の画像を非表示に設定」(=一定サイズ超の画像を非表示に設定) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string NOTICE_OVERLIMITPICTURES {
            get {
                return ResourceManager.GetString("NOTICE_OVERLIMITPICTURES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「無制限」(=無制限) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string OPTION_NOLIMIT {
            get {
                return ResourceManager.GetString("OPTION_NOLIMIT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「NAS情報編集」(=NAS情報編集) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string PAGETITLE_EDITNASINFO {
            get {
                return ResourceManager.GetString("PAGETITLE_EDITNASINFO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「NAS情報一覧」(=NAS情報一覧) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string PAGETITLE_NASLIST {
            get {
                return ResourceManager.GetString("PAGETITLE_NASLIST", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「NAS情報新規追加」(=NAS情報新規追加) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string PAGETITLE_NEWNASINFO {
            get {
                return ResourceManager.GetString("PAGETITLE_NEWNASINFO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「共有フォルダ」(=共有フォルダ) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string PAGETITLE_SHAREDFOLDERS {
            get {
                return ResourceManager.GetString("PAGETITLE_SHAREDFOLDERS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「すべて」(=すべて) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string PIVOTTITLE_ALL {
            get {
                return ResourceManager.GetString("PIVOTTITLE_ALL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「音楽」(=音楽) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string PIVOTTITLE_MUSIC {
            get {
                return ResourceManager.GetString("PIVOTTITLE_MUSIC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「写真」(=写真) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string PIVOTTITLE_PICTURES {
            get {
                return ResourceManager.GetString("PIVOTTITLE_PICTURES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「動画」(=動画) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string PIVOTTITLE_VIDEOS {
            get {
                return ResourceManager.GetString("PIVOTTITLE_VIDEOS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「本体設定から変更してください」(=本体設定から変更してください) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string PROPERTY_LANGUAGE {
            get {
                return ResourceManager.GetString("PROPERTY_LANGUAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「Bu126-web-ax WP7 Ver.1.0について，ご意見をお寄せください。
        /// </summary>
        public static string SUBJECT_FEEDBACK {
            get {
                return ResourceManager.GetString("SUBJECT_FEEDBACK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「リスト表示に変更」(=リスト表示に変更) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TEXT_CHANGELISTVIEW {
            get {
                return ResourceManager.GetString("TEXT_CHANGELISTVIEW", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「[{0}]を削除してもよろしいですか？」(=[{0}]を削除してもよろしいですか？) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TEXT_DELETEFILE {
            get {
                return ResourceManager.GetString("TEXT_DELETEFILE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「[{0}] を削除してもよろしいですか？」(=[{0}] を削除してもよろしいですか？) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TEXT_DELETENASINFO {
            get {
                return ResourceManager.GetString("TEXT_DELETENASINFO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「NAS情報が登録されていません。」(=NAS情報が登録されていません。) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TEXT_EMPTYNASINFO {
            get {
                return ResourceManager.GetString("TEXT_EMPTYNASINFO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「画像の保存に失敗しました」(=画像の保存に失敗しました) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TEXT_FAILEDSAVEIMAGE {
            get {
                return ResourceManager.GetString("TEXT_FAILEDSAVEIMAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「共有URLに{0}が既に登録されています。」(=共有URLに{0}が既に登録されています。) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TEXT_FILEALREADYEXISTS {
            get {
                return ResourceManager.GetString("TEXT_FILEALREADYEXISTS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ログイン後に接続中のNASの空き容量を表示します。」(=ログイン後に接続中のNASの空き容量を表示します。) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TEXT_HEADSPACE {
            get {
                return ResourceManager.GetString("TEXT_HEADSPACE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「画像を取得していません」(=画像を取得していません) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TEXT_IMAGENOTRETRIEVED {
            get {
                return ResourceManager.GetString("TEXT_IMAGENOTRETRIEVED", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「フォルダ名に使用できない文字が含まれています。[¥ / : * ? " &lt; &gt; |]」(=フォルダ名に使用できない文字が含まれています。[¥ / : * ? " &lt; &gt; |]) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TEXT_INVALIDNAME {
            get {
                return ResourceManager.GetString("TEXT_INVALIDNAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「リネームしていません。」(=リネームしていません。) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TEXT_NOTCHANGEDNAME {
            get {
                return ResourceManager.GetString("TEXT_NOTCHANGEDNAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「NAS名を入力してください。」(=NAS名を入力してください。) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TEXT_NOTINPUTBNASNAME {
            get {
                return ResourceManager.GetString("TEXT_NOTINPUTBNASNAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「名称を入力してください。」(=名称を入力してください。) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TEXT_NOTINPUTNAME {
            get {
                return ResourceManager.GetString("TEXT_NOTINPUTNAME", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「パスワードを入力してください。」(=パスワードを入力してください。) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TEXT_NOTINPUTPASSWORD {
            get {
                return ResourceManager.GetString("TEXT_NOTINPUTPASSWORD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ユーザ名を入力してください。」(=ユーザ名を入力してください。) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TEXT_NOTINPUTUSER {
            get {
                return ResourceManager.GetString("TEXT_NOTINPUTUSER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「画像を含む動画や音楽ファイルも含め、一定サイズ以上のファイルを非表示にします。」(=画像を含む動画や音楽ファイルも含め、一定サイズ以上のファイルを非表示にします。) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TEXT_OVERLIMITALL {
            get {
                return ResourceManager.GetString("TEXT_OVERLIMITALL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「一定サイズ以上の画像ファイルを非表示にします。」(=一定サイズ以上の画像ファイルを非表示にします。) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TEXT_OVERLIMITPICTURES {
            get {
                return ResourceManager.GetString("TEXT_OVERLIMITPICTURES", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「制限装置により操作できません。」(=制限装置により操作できません。
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TEXT_OVERSIZELIMIT {
            get {
                return ResourceManager.GetString("TEXT_OVERSIZELIMIT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ファイルが既に存在しています。
        ///上書きしますか？」(=ファイルが既に存在しています。
        ///上書きしますか？
        ///) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TEXT_OVERWRITEEXISTING {
            get {
                return ResourceManager.GetString("TEXT_OVERWRITEEXISTING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「フォトライブラリーに保存しました」(=フォトライブラリーに保存しました) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string TEXT_SAVEDIMAGE {
            get {
                return ResourceManager.GetString("TEXT_SAVEDIMAGE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「MB以下」(=MB以下) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string UNIT_FILESIZELIMIT {
            get {
                return ResourceManager.GetString("UNIT_FILESIZELIMIT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「秒毎」(=秒毎) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string UNIT_SLIDESHOWINTERVAL {
            get {
                return ResourceManager.GetString("UNIT_SLIDESHOWINTERVAL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「ユーザーガイド」(=ユーザーガイド) に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string URL_HELP {
            get {
                return ResourceManager.GetString("URL_HELP", resourceCulture);
            }
        }
    }
}
