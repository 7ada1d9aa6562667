// Stand-in for the WP8 SDK's System.IO.IsolatedStorage.IsolatedStorageSettings, kept in .NET's own isolated store.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace System.IO.IsolatedStorage
{
    /// <summary>
    /// Key/value settings of plain values (string, numbers, bool ...), in the file "__ApplicationSettings" of the
    /// application's store; written at each change (the phone writes them when the app closes).
    /// </summary>
    public sealed class IsolatedStorageSettings
    {
        private const string FileName = "__ApplicationSettings";
        private static IsolatedStorageSettings _applicationSettings;
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly Application _application = Application.Current;

        /// <summary>The running app's settings: a new start of the app (a new Application) reads the store anew.</summary>
        public static IsolatedStorageSettings ApplicationSettings
        {
            get
            {
                if (_applicationSettings == null || _applicationSettings._application != Application.Current) _applicationSettings = new IsolatedStorageSettings();
                return _applicationSettings;
            }
        }

        private IsolatedStorageSettings()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName)) return;
                using (var stream = store.OpenFile(FileName, FileMode.Open, FileAccess.Read))
                    foreach (var e in XElement.Load(stream).Elements())
                        _values[(string)e.Attribute("key")] = Convert.ChangeType(e.Value, Type.GetType((string)e.Attribute("type")), CultureInfo.InvariantCulture);
            }
        }

        public object this[string key]
        {
            get { return _values[key]; }
            set { _values[key] = value; Save(); }
        }

        public bool Contains(string key) { return _values.ContainsKey(key); }

        public void Save()
        {
            // Only values that Convert can turn into invariant text and back survive here; the
            // SDK's settings serialize any data-contract type instead.
            var root = new XElement("settings", _values.Select(v => new XElement("value",
                new XAttribute("key", v.Key), new XAttribute("type", v.Value.GetType().FullName), Convert.ToString(v.Value, CultureInfo.InvariantCulture))));
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = store.OpenFile(FileName, FileMode.Create, FileAccess.Write))
                root.Save(stream);
        }
    }
}
