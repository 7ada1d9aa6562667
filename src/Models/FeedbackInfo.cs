namespace WebAxsW.Models
{
    /// <summary>
    /// Holds the feedback flag and destination address. Nothing validates them, and they default to
    /// false and null.
    /// </summary>
    public class FeedbackInfo
    {
        /// <summary>
        /// 送信機能の有効/無効フラグ
        /// </summary>
        public bool EnabledFeedback { get; set; }

        /// <summary>
        /// 送信機能「送信先アドレス」
        /// </summary>
        public string FeedbackMailTo { get; set; }

    }
}
