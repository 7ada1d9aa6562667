// Stand-in for the WP8 SDK's keyboard input of System.Windows.Input (Silverlight for WP): Key, KeyEventArgs.
namespace System.Windows.Input
{
    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public enum Key { Enter = 3 }

    public sealed class KeyEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Key is never set in this stub, so it stays 0; Silverlight's class also has Handled.
        /// </summary>
        public Key Key { get; private set; }
    }
}
