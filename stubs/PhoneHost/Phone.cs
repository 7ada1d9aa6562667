// Stand-in doing the phone's part: starts the app, runs its one UI thread, delivers taps, text, keys and the lifecycle, shows the screen as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using WebAxsW;

namespace PhoneHost
{
    /// <summary>A message box the app is waiting on (its UI thread blocks until Answer).</summary>
    public sealed class Box
    {
        public string Text { get; internal set; }
        public string Caption { get; internal set; }
        public MessageBoxButton Button { get; internal set; }
        internal MessageBoxResult Result;
        internal readonly ManualResetEventSlim Answered = new ManualResetEventSlim();
    }

    /// <summary>
    /// The phone: one UI thread runs the app's dispatcher queue; commands (Do) are queued onto it, then the phone waits
    /// until quiet (no work for SettleTime and no progress bar showing, at most MaxWait) or until a message box waits,
    /// and returns the screen. One phone at a time in a process (the stand-in's host hooks are static).
    /// </summary>
    public sealed class Phone : IDisposable
    {
        const string Commands = "tap NAME|TEXT, text NAME VALUE, switch NAME on|off, pick NAME INDEX, select NAME INDEX..., move NAME FROM TO, back, flick left|right, ok, cancel, deactivate, activate, quit";
        static readonly object Gate = new object();
        static readonly Stopwatch Clock = Stopwatch.StartNew();
        static Thread _ui;
        static Phone _current;
        static volatile bool _busy, _progress;
        static long _lastWork;
        static long _navigated;

        readonly List<string> _news = new List<string>();
        volatile Box _box;
        volatile bool _closed, _background;

        public TimeSpan SettleTime { get; set; } = TimeSpan.FromMilliseconds(300);
        public TimeSpan MaxWait { get; set; } = TimeSpan.FromSeconds(15);
        /// <summary>What launchers were asked to show, in order.</summary>
        public List<string> Shown { get; } = new List<string>();
        /// <summary>Exceptions the app let through to the UI thread (the phone would close the app).</summary>
        public List<Exception> Errors { get; } = new List<Exception>();
        public Box Box { get { return _box; } }
        public bool Closed { get { return _closed; } }
        public App App { get; private set; }
        public PhoneApplicationFrame Frame { get { return App == null ? null : App.RootFrame; } }
        public PhoneApplicationPage Page { get { return Frame == null ? null : Frame.Content as PhoneApplicationPage; } }
        public string Screen { get { return _box != null ? Render() : Ui(Render); } }

        /// <summary>A start of the app, as from its tile: the install folder becomes the current directory (the app reads
        /// Config/Config.xml relatively), App is created, Launching raised, the manifest's start page opened. Starting
        /// again closes the running app first; a start is a new process, so the app's model is made anew.</summary>
        public string Start(string installDir = null)
        {
            Close();
            Directory.SetCurrentDirectory(installDir ?? AppContext.BaseDirectory);
            var startPage = XDocument.Load("Properties/WMAppManifest.xml").Descendants()
                .First(e => e.Name.LocalName == "DefaultTask").Attribute("NavigationPage").Value;
            lock (Gate)
            {
                _current = this;
                if (_ui == null) (_ui = new Thread(Loop) { IsBackground = true, Name = "UI" }).Start();
            }
            Host.MessageBox = Ask;
            Host.Show = s =>
            {
                // A launcher takes the foreground: the app is deactivated once the work at hand is done; back returns.
                lock (Shown) Shown.Add(s);
                Tell("shown: " + s);
                Post(Deactivate);
            };
            _closed = _background = false;
            Post(() =>
            {
                typeof(App).GetField("_model", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                App = new App();
                App.RootFrame.Navigated += (s, e) => Interlocked.Exchange(ref _navigated, Clock.ElapsedMilliseconds);
                if (Service != null) Service.RaiseLaunching();
                App.RootFrame.Navigate(new Uri("/" + startPage, UriKind.Relative));
            });
            return Wait();
        }

        /// <summary>Runs one command (see Commands; an empty line only waits) and returns the screen.</summary>
        public string Do(string line)
        {
            line = line.TrimStart();
            var cmd = Word(ref line);
            if (cmd == "ok" || cmd == "cancel") return Answer(cmd == "ok");
            if (cmd == "quit") { Close(); return Screen; }
            if (_closed) Tell("the app is closed");
            else if (_box != null && cmd != "") Tell("a message box waits: ok or cancel");
            else if (_background && cmd != "" && cmd != "activate" && cmd != "back") Tell("the app is in the background: activate or back");
            else if (cmd != "")
            {
                // A hand is not that quick: the pages ignore the back key for 0.8 s after they appear (against repeated presses).
                if (cmd == "back") Thread.Sleep((int)Math.Max(0, Interlocked.Read(ref _navigated) + 1000 - Clock.ElapsedMilliseconds));
                Post(() => Run(cmd, line));
            }
            return Wait();
        }

        /// <summary>Answers the message box that waits (OK or Cancel), then waits until quiet.</summary>
        public string Answer(bool ok)
        {
            var box = _box;
            if (box == null) Tell("no message box");
            else if (!ok && box.Button == MessageBoxButton.OK) Tell("this message box has only OK");
            else
            {
                box.Result = ok ? MessageBoxResult.OK : MessageBoxResult.Cancel;
                Answered(box);
            }
            return Wait();
        }

        /// <summary>The named element of the page (x:Name), read on the UI thread.</summary>
        public object FindName(string name) { return Ui(() => Page == null ? null : Page.FindName(name)); }

        /// <summary>Runs f on the UI thread and returns its result (while a message box waits, here: the app holds still).</summary>
        public T Ui<T>(Func<T> f)
        {
            if (Thread.CurrentThread == _ui) return f();
            var result = default(T);
            Exception error = null;
            var done = new ManualResetEventSlim();
            Host.Dispatcher.BeginInvoke(() =>
            {
                try { result = f(); } catch (Exception ex) { error = ex; }
                done.Set();
            });
            while (!done.Wait(20))
                if (_box != null) return f();
            if (error != null) throw new InvalidOperationException(error.Message, error);
            return result;
        }

        public void Ui(Action a) { Ui(() => { a(); return 0; }); }

        /// <summary>Waits until the app is quiet: no UI work for SettleTime and no progress bar showing, or a message box waits.</summary>
        public void Settle()
        {
            var start = Clock.ElapsedMilliseconds;
            while (Clock.ElapsedMilliseconds - start < MaxWait.TotalMilliseconds && _box == null && !_closed)
            {
                if (!_busy && !_progress && Clock.ElapsedMilliseconds - Interlocked.Read(ref _lastWork) >= SettleTime.TotalMilliseconds) return;
                Thread.Sleep(10);
            }
        }

        /// <summary>Empties the application's isolated store (the phone's storage for the app), e.g. before a start.</summary>
        public static void ClearStorage()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication()) store.Remove();
        }

        public void Dispose()
        {
            Close();
            if (_current == this) { Host.MessageBox = null; Host.Show = null; }
        }

        PhoneApplicationService Service
        {
            get { return Application.Current == null ? null : Application.Current.ApplicationLifetimeObjects.OfType<PhoneApplicationService>().FirstOrDefault(); }
        }

        /// <summary>The app closes (quit, or back from its first page): Closing is raised.</summary>
        void Close()
        {
            if (App == null || _closed) return;
            var box = _box;
            if (box != null) { box.Result = MessageBoxResult.Cancel; Answered(box); }
            Ui(() => { if (Service != null) Service.RaiseClosing(); });
            _closed = true;
        }

        /// <summary>The UI thread: runs the queue as work comes; notes when it ran last and whether a progress bar shows.</summary>
        static void Loop()
        {
            var dispatcher = Host.Dispatcher;
            while (true)
            {
                _busy = true;
                bool ran;
                try { ran = dispatcher.RunPending(); }
                catch (Exception ex) { ran = true; if (_current != null) _current.Unhandled(ex); }
                if (ran)
                {
                    try { _progress = _current != null && Tree(_current.Page).OfType<PerformanceProgressBar>().Any(); } catch (Exception) { }
                    Interlocked.Exchange(ref _lastWork, Clock.ElapsedMilliseconds);
                }
                _busy = false;
                if (!ran) dispatcher.WaitForWork(TimeSpan.FromMilliseconds(100));
            }
        }

        void Post(Action a)
        {
            Interlocked.Exchange(ref _lastWork, Clock.ElapsedMilliseconds);
            Host.Dispatcher.BeginInvoke(() =>
            {
                try { a(); } catch (Refused r) { Tell(r.Message); }
            });
        }

        string Wait()
        {
            Settle();
            return Screen;
        }

        void Tell(string news) { lock (_news) _news.Add(news); }

        void Unhandled(Exception ex)
        {
            if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
            if (Application.Current != null) Application.Current.RaiseUnhandledException();
            lock (Errors) Errors.Add(ex);
            var at = (ex.StackTrace ?? "").Split('\n').Take(2).Select(s => s.Trim());
            Tell("unhandled " + ex.GetType().Name + ": " + ex.Message + " " + string.Join(" ", at));
        }

        /// <summary>MessageBox.Show: the UI thread waits here until the box is answered.</summary>
        MessageBoxResult Ask(string text, string caption, MessageBoxButton button)
        {
            var box = new Box { Text = text, Caption = caption, Button = button };
            _box = box;
            box.Answered.Wait();
            return box.Result;
        }

        void Answered(Box box)
        {
            _box = null;
            Interlocked.Exchange(ref _lastWork, Clock.ElapsedMilliseconds);
            box.Answered.Set();
        }

        /// <summary>One command, on the UI thread.</summary>
        void Run(string cmd, string args)
        {
            var page = Page;
            if (page == null) throw new Refused("no page");
            var name = Word(ref args);
            switch (cmd)
            {
                case "tap": Tap(page, (name + " " + args).Trim()); break;
                case "text":
                    var box = Find<Control>(name);
                    if (box is TextBox) ((TextBox)box).Text = args;
                    else if (box is PasswordBox) ((PasswordBox)box).Password = args;
                    else throw new Refused(name + " takes no text");
                    break;
                case "switch": Find<ToggleSwitch>(name).IsChecked = args.Trim() == "on"; break;
                case "pick": Find<Selector>(name).SelectedIndex = Numbers(args, 1)[0]; break;
                case "select":
                    var list = Find<ListBox>(name);
                    foreach (var i in Numbers(args, 1))
                    {
                        var item = list.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                        if (item == null) list.SelectedIndex = i;
                        else item.IsSelected = list.SelectionMode == SelectionMode.Single || !item.IsSelected;
                    }
                    break;
                case "move":
                    var to = Numbers(args, 2);
                    Find<ReorderListBox.ReorderListBox>(name).RaiseDragReorder(to[0], to[1]);
                    break;
                case "back":
                    if (_background) { Activate(); break; }
                    if (Frame.RaiseBackKeyPress()) break;
                    if (Service != null) Service.RaiseClosing();
                    _closed = true;
                    break;
                case "flick":
                    var listener = Tree(page).Select(Listener).FirstOrDefault(l => l != null);
                    if (listener == null) throw new Refused("nothing to flick on this page");
                    listener.RaiseFlick(name == "left" ? -2000 : 2000, 0);
                    break;
                case "deactivate": Deactivate(); break;
                case "activate":
                    if (!_background) throw new Refused("the app is not in the background");
                    Activate();
                    break;
                default: throw new Refused("commands: " + Commands);
            }
        }

        /// <summary>Another app takes the foreground (fast application switching, the phone's default): the page is
        /// navigated from, to the other app, and Deactivated raised; the app stays in memory.</summary>
        void Deactivate()
        {
            if (_background) return;
            Frame.RaiseNavigatedAway();
            if (Service != null) Service.RaiseDeactivated();
            _background = true;
        }

        /// <summary>Back to the app: Activated raised, the same page navigated to again.</summary>
        void Activate()
        {
            _background = false;
            if (Service != null) Service.RaiseActivated();
            Frame.RaiseNavigatedBack();
            Interlocked.Exchange(ref _navigated, Clock.ElapsedMilliseconds);
        }

        void Tap(Page page, string what)
        {
            var bar = ((PhoneApplicationPage)page).ApplicationBar;
            var barItems = bar == null || !bar.IsVisible ? new List<ApplicationBarMenuItem>()
                : bar.Buttons.Cast<ApplicationBarMenuItem>().Concat(bar.IsMenuEnabled ? bar.MenuItems.Cast<ApplicationBarMenuItem>() : new ApplicationBarMenuItem[0]).ToList();
            var target = page.FindName(what) ?? Tree(page).OfType<ButtonBase>().FirstOrDefault(b => Same(Text(b.Content), what))
                ?? (object)barItems.FirstOrDefault(i => Same(i.Text, what));
            var item = target as ApplicationBarMenuItem;
            if (item != null)
            {
                if (!barItems.Contains(item)) throw new Refused(what + " is not on the app bar now");
                if (!item.IsEnabled) throw new Refused(what + " is disabled");
                item.RaiseClick();
                return;
            }
            var element = target as DependencyObject;
            if (element == null) throw new Refused("nothing to tap: " + what);
            Check(element, what);
            var listener = Tree(element).Select(Listener).FirstOrDefault(l => l != null);
            if (element is ButtonBase) ((ButtonBase)element).RaiseClick();
            else if (listener != null) listener.RaiseTap();
            else throw new Refused(what + " takes no tap (a list's item: select NAME INDEX)");
        }

        /// <summary>The named element of the page, if it is one the user can reach now (shown and enabled).</summary>
        T Find<T>(string name) where T : class
        {
            var found = Page.FindName(name) as T ?? Tree(Page).OfType<T>().FirstOrDefault(e => (e as FrameworkElement)?.Name == name);
            if (found == null) throw new Refused("no " + typeof(T).Name + " " + name + " on the page");
            Check(found as DependencyObject, name);
            return found;
        }

        void Check(DependencyObject element, string name)
        {
            if (!Tree(Page).Contains(element)) throw new Refused(name + " is not shown");
            for (var e = element as FrameworkElement; e != null; e = e.Parent as FrameworkElement)
                if (e is Control && !((Control)e).IsEnabled) throw new Refused(name + " is disabled");
        }

        static GestureListener Listener(DependencyObject o) { return o.ReadLocalValue(GestureService.GestureListenerProperty) as GestureListener; }

        /// <summary>The shown elements under o (Visibility up the tree; of a pivot, the selected item only).</summary>
        static IEnumerable<DependencyObject> Tree(DependencyObject o)
        {
            if (o == null || o is UIElement && ((UIElement)o).Visibility != Visibility.Visible) yield break;
            yield return o;
            var children = o is Pivot ? new[] { ((Pivot)o).SelectedItem as DependencyObject }
                : Enumerable.Range(0, VisualTreeHelper.GetChildrenCount(o)).Select(i => VisualTreeHelper.GetChild(o, i));
            foreach (var child in children.ToList())
                foreach (var d in Tree(child)) yield return d;
        }

        string Render()
        {
            var sb = new StringBuilder();
            var page = Page;
            if (_closed) sb.AppendLine("(the app is closed)");
            else if (_background) sb.AppendLine("(the app is in the background: back or activate returns to it)");
            else if (page == null) sb.AppendLine("(no page)");
            else
            {
                sb.AppendLine("== " + page.GetType().Name + " ==");
                Render(page, sb);
                var bar = page.ApplicationBar;
                if (bar != null && bar.IsVisible)
                {
                    sb.AppendLine("appbar: " + string.Join(" ", bar.Buttons.Cast<ApplicationBarMenuItem>().Select(i => BarItem(page, i))));
                    if (bar.IsMenuEnabled && bar.MenuItems.Count > 0) sb.AppendLine("menu: " + string.Join(" ", bar.MenuItems.Cast<ApplicationBarMenuItem>().Select(i => BarItem(page, i))));
                }
            }
            var box = _box;
            if (box != null) sb.AppendLine("message box: " + box.Caption + ": " + box.Text + (box.Button == MessageBoxButton.OK ? "  [ok]" : "  [ok] [cancel]"));
            lock (_news)
            {
                foreach (var news in _news) sb.AppendLine(news);
                _news.Clear();
            }
            return sb.ToString().TrimEnd();
        }

        static void Render(DependencyObject o, StringBuilder sb)
        {
            if (o == null || o is UIElement && ((UIElement)o).Visibility != Visibility.Visible) return;
            var name = o is FrameworkElement ? ((FrameworkElement)o).Name : null;
            switch (o)
            {
                case TextBlock t:
                    if (!string.IsNullOrEmpty(t.Text)) sb.AppendLine(t.Text);
                    return;
                case TextBox t: sb.AppendLine("text " + name + " = \"" + t.Text + "\""); return;
                case PasswordBox p: sb.AppendLine("password " + name + " = " + new string('*', p.Password.Length)); return;
                case ToggleSwitch s: sb.AppendLine(("switch " + name + " " + Text(s.Header)).TrimEnd() + ": " + (s.IsChecked == true ? "on " : "off ") + Text(s.Content)); return;
                case ListPicker p: sb.AppendLine(("picker " + name + " " + Text(p.Header)).TrimEnd() + ": " + string.Join(" | ", Items(p))); return;
                case Pivot p:
                    sb.AppendLine("pivot " + name + ": " + string.Join(" | ", p.Items.Cast<object>().Select((item, i) =>
                        (item == p.SelectedItem ? "*" : "") + i + " " + Text(item is PivotItem ? ((PivotItem)item).Header : item))));
                    Render(p.SelectedItem as DependencyObject, sb);
                    return;
                case ItemsControl l:
                    sb.AppendLine("list " + name + ":" + (l.Items.Count == 0 ? " (empty)" : ""));
                    foreach (var item in Items(l)) sb.AppendLine("  " + item);
                    return;
                case ButtonBase b: sb.AppendLine("button " + name + ": " + Text(b.Content) + (b.IsEnabled ? "" : " (disabled)")); return;
                case Image i:
                    if (name != null && i.Source != null) sb.AppendLine("image " + name + ": " + Describe(i.Source));
                    return;
                case WebBrowser w:
                    var html = w.SaveToString() ?? "";
                    sb.AppendLine("browser " + name + ": " + (html.Length > 500 ? html.Substring(0, 500) + "..." : html));
                    return;
            }
            var count = VisualTreeHelper.GetChildrenCount(o);
            if (count == 0 && o is ContentControl && ((ContentControl)o).Content != null) sb.AppendLine(Text(((ContentControl)o).Content));
            for (var i = 0; i < count; i++) Render(VisualTreeHelper.GetChild(o, i), sb);
        }

        /// <summary>Each item through its template instance (its texts), else the item itself; "*" marks the selected.</summary>
        static IEnumerable<string> Items(ItemsControl l)
        {
            var selected = l is ListBox ? ((ListBox)l).SelectedItems : l is Selector ? new[] { ((Selector)l).SelectedItem } : (IList)new object[0];
            for (var i = 0; i < l.Items.Count; i++)
            {
                var text = Text(l.ItemContainerGenerator.ContainerFromIndex(i));
                yield return (selected.Contains(l.Items[i]) ? "*" : "") + i + " " + (text != "" ? text : Text(l.Items[i]));
            }
        }

        /// <summary>The texts shown in an element (else its pictures), or a plain value as text.</summary>
        static string Text(object o)
        {
            if (o == null) return "";
            if (!(o is UIElement)) return o.ToString();
            var shown = Tree((DependencyObject)o).ToList();
            var texts = shown.OfType<TextBlock>().Select(t => t.Text).Where(t => !string.IsNullOrEmpty(t)).ToList();
            if (texts.Count == 0) texts = shown.OfType<Image>().Where(i => i.Source != null).Select(i => Describe(i.Source)).ToList();
            return string.Join(" | ", texts);
        }

        static string Describe(ImageSource source)
        {
            var bitmap = source as BitmapSource;
            if (bitmap != null && bitmap.Data != null) return bitmap.Data.Length + " bytes";
            var image = source as BitmapImage;
            return image != null && image.UriSource != null ? image.UriSource.OriginalString : source.GetType().Name;
        }

        /// <summary>An app bar item, with its x:Name (the page's field that holds it) when it has one.</summary>
        static string BarItem(Page page, ApplicationBarMenuItem item)
        {
            var field = page.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).FirstOrDefault(f => f.GetValue(page) == item);
            return "[" + (field == null ? "" : field.Name + ": ") + item.Text + (item.IsEnabled ? "" : " (disabled)") + "]";
        }

        static int[] Numbers(string args, int least)
        {
            int n;
            var words = args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length < least || !words.All(w => int.TryParse(w, out n))) throw new Refused("numbers expected: " + args);
            return words.Select(int.Parse).ToArray();
        }

        static bool Same(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

        static string Word(ref string line)
        {
            var space = line.IndexOf(' ');
            var word = space < 0 ? line : line.Substring(0, space);
            line = space < 0 ? "" : line.Substring(space + 1);
            return word.Trim();
        }

        /// <summary>A command the phone can't carry out (no such element, disabled ...): said on the screen.</summary>
        sealed class Refused : Exception
        {
            public Refused(string message) : base(message) { }
        }
    }
}
