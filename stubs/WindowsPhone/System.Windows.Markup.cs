// Stand-in for the WP8 SDK's System.Windows.Markup (Silverlight for WP): XmlLanguage.
namespace System.Windows.Markup
{
    public sealed class XmlLanguage
    {
        private XmlLanguage() { }
        public static XmlLanguage GetLanguage(string ietfLanguageTag) { return new XmlLanguage(); }
    }
}
