// Stand-in for the WP8 SDK's System.Windows.Markup (Silverlight for WP): XmlLanguage.
namespace System.Windows.Markup
{
    public sealed class XmlLanguage
    {
        private XmlLanguage(string ietfLanguageTag) { IetfLanguageTag = ietfLanguageTag; }
        public string IetfLanguageTag { get; private set; }
        public static XmlLanguage GetLanguage(string ietfLanguageTag)
        {
            if (ietfLanguageTag == null) throw new ArgumentNullException("ietfLanguageTag");
            return new XmlLanguage(ietfLanguageTag);
        }
    }
}
