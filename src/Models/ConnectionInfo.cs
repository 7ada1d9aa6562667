using System.Windows;


namespace WebAxsW.Models
{
    /// <summary>
    /// 通信設定情報クラス
    /// </summary>
    public class ConnectionInfo
    {
        /// <summary>
        /// User-Agent ヘッダー値
        /// </summary>
        public string UserAgent { get; set; }

        /// <summary>
        /// NAS 専用 URL
        /// </summary>
        public string BuffaloNasUrl { get; set; }

        /// <summary>
        /// HTTP 通信のタイムアウト値（秒）
        /// </summary>
        public int ConnectionTimeout { get; set; }

        /// <summary>
        /// 無通信状態をタイムアウトと判断する時間（秒)
        /// </summary>
        public int DisconnectedTimeout { get; set; }
        
        /// <summary>
        /// 共有 URL の有効秒数
        /// </summary>
        public int SharedUrlTtl { get; set; }

        /// <summary>
        /// 共有 URL の制限数の単位（秒）
        /// </summary>
        public int SharedUrlLimitMin { get; set; }

        /// <summary>
        /// 共有 URL の制限数の最大値
        /// </summary>
        public int SharedUrlLimitMax { get; set; }

        /// <summary>
        /// 通信異常時の再試行回数
        /// </summary>
        public int TimesOfRetry { get; set; }
    }
}
