// Stand-in for the Windows Runtime app platform: plays the rest of the host at a terminal. It
// launches the app, prints the screen as text after every action, and reads actions from standard
// input, one a line, until "quit" or its end. Timers tick between actions, never during one.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Windows.System;
using Windows.UI.ApplicationSettings;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace Windows.UI.Xaml
{
    public static class Host
    {
        public const string Actions =
            "actions: tap TEXT | tap NAME | tap GRID ROW COLUMN | key KEY | appbar | settings | wait SECONDS | quit";

        internal static readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();
        private static readonly StringBuilder said = new StringBuilder();
        private static IList<SettingsCommand> settingsCommands;

        /// <summary>
        /// Starts the app in a new window: its OnLaunched sets the window's content.
        /// </summary>
        public static void Launch(ApplicationInitializationCallback callback)
        {
            Timers.Clear();
            settingsCommands = null;
            // Window.Current is assigned here to a new window on each launch; in XAML it is
            // read-only and the platform creates the window.
            Window.Current = new Window();
            callback(new ApplicationInitializationCallbackParams()).Launch();
        }

        /// <summary>
        /// Carries out one action and returns what the host says of it.
        /// </summary>
        public static string Do(string action)
        {
            said.Clear();
            IList<SettingsCommand> openCommands = settingsCommands;
            settingsCommands = null;
            string[] words = action.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string argument = words.Length > 1 ? words[1] : "";
            Page page = Shown().OfType<Page>().FirstOrDefault();
            VirtualKey key;
            double seconds;
            switch (words.FirstOrDefault())
            {
                case "tap":
                    Tap(argument, openCommands);
                    break;
                case "key" when page != null && Enum.TryParse(argument, out key) && Enum.IsDefined(key):
                    page.RaiseKey(key);
                    break;
                case "appbar" when page?.BottomAppBar != null:
                    page.BottomAppBar.IsOpen = !page.BottomAppBar.IsOpen;
                    break;
                case "settings":
                    settingsCommands = Window.Current.SettingsPane.Open();
                    break;
                case "wait" when double.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds):
                    RunTimers(DateTime.UtcNow.AddSeconds(seconds));
                    break;
                default:
                    settingsCommands = openCommands;
                    Say("unknown action: " + action);
                    break;
            }
            return said.ToString();
        }

        /// <summary>
        /// The visible elements of the window in order, then the settings pane while it is open.
        /// </summary>
        public static string Screen()
        {
            var screen = new StringBuilder();
            if (Window.Current.Activated && Window.Current.Content is FrameworkElement root)
            {
                screen.AppendLine(Render(root));
            }
            if (settingsCommands != null)
            {
                screen.AppendLine("settings: " + string.Join(" ", settingsCommands.Select(c => "[" + c.Label + "]")));
            }
            return screen.ToString();
        }

        internal static void Say(string text)
        {
            said.AppendLine(text);
        }

        /// <summary>
        /// The file behind an ms-appx:/// address: ms-appx:/// is the program's folder.
        /// </summary>
        internal static string AppFile(Uri uri)
        {
            return Path.Combine(AppContext.BaseDirectory, uri.AbsolutePath.TrimStart('/'));
        }

        internal static void Run(ApplicationInitializationCallback callback)
        {
            Launch(callback);
            Console.WriteLine(Actions);
            Console.Write(Screen());
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                for (string line; (line = Console.ReadLine()) != null;)
                {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            while (true)
            {
                RunTimers(DateTime.UtcNow);
                TimeSpan untilTick = Timeout.InfiniteTimeSpan;
                if (Timers.Count > 0)
                {
                    untilTick = TimeSpan.FromTicks(Math.Max(0, (Timers.Min(t => t.Due) - DateTime.UtcNow).Ticks));
                }
                string action;
                if (lines.TryTake(out action, untilTick))
                {
                    if (action.Trim() == "quit")
                    {
                        break;
                    }
                    Console.Write("> " + action + Environment.NewLine + Do(action) + Screen());
                }
                else if (lines.IsCompleted)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Lets time pass until the given moment, ticking each started timer when it is due.
        /// </summary>
        private static void RunTimers(DateTime until)
        {
            while (true)
            {
                DispatcherTimer next = Timers.OrderBy(t => t.Due).FirstOrDefault();
                DateTime due = next == null || next.Due > until ? until : next.Due;
                if (due > DateTime.UtcNow)
                {
                    Thread.Sleep(due - DateTime.UtcNow);
                }
                if (due == until)
                {
                    return;
                }
                next.RaiseTick();
            }
        }

        /// <summary>
        /// Taps a command of the open settings pane by its label, the child of a named grid at a
        /// row and column, or a button by its text or name. A tap outside an open popup with light
        /// dismiss only closes the popup.
        /// </summary>
        private static void Tap(string target, IList<SettingsCommand> openCommands)
        {
            SettingsCommand command = openCommands?.FirstOrDefault(c => c.Label == target);
            if (command != null)
            {
                command.Invoked(command);
                return;
            }

            FrameworkElement element = FindTarget(target);
            if (element == null)
            {
                Say("nothing to tap: " + target);
                return;
            }
            Popup popup = Shown().OfType<Popup>().FirstOrDefault(p => p.IsLightDismissEnabled && !IsInside(element, p));
            if (popup != null)
            {
                popup.IsOpen = false;
                return;
            }
            element.RaiseTapped();
        }

        private static FrameworkElement FindTarget(string target)
        {
            string[] words = target.Split(' ');
            int row, column;
            if (words.Length == 3 && int.TryParse(words[1], out row) && int.TryParse(words[2], out column))
            {
                Grid grid = Shown().OfType<Grid>().FirstOrDefault(g => g.Name == words[0]);
                if (grid != null)
                {
                    return grid.Children.OfType<FrameworkElement>()
                        .FirstOrDefault(c => Grid.GetRow(c) == row && Grid.GetColumn(c) == column);
                }
            }
            return Shown().OfType<Button>().FirstOrDefault(b => b.Name == target || Convert.ToString(b.Content) == target);
        }

        private static bool IsInside(FrameworkElement element, FrameworkElement ancestor)
        {
            return element != null && (element == ancestor || IsInside(element.Parent, ancestor));
        }

        private static bool IsShown(FrameworkElement element)
        {
            return element.Visibility == Visibility.Visible
                && !(element is Popup popup && !popup.IsOpen)
                && !(element is AppBar appBar && !appBar.IsOpen);
        }

        private static IEnumerable<FrameworkElement> Shown()
        {
            return Window.Current.Activated && Window.Current.Content is FrameworkElement root ? Shown(root) : Enumerable.Empty<FrameworkElement>();
        }

        private static IEnumerable<FrameworkElement> Shown(FrameworkElement element)
        {
            return IsShown(element)
                ? new[] { element }.Concat(element.LogicalChildren().SelectMany(Shown))
                : Enumerable.Empty<FrameworkElement>();
        }

        private static string Render(FrameworkElement element)
        {
            List<string> parts = element.LogicalChildren().Where(IsShown).Select(Render).Where(p => p != "").ToList();
            switch (element)
            {
                case TextBlock text:
                    return text.Text ?? "";
                case Button button:
                    SolidColorBrush brush = button.Background as SolidColorBrush;
                    return "[" + button.Content + (brush == null ? "" : " " + ColorName(brush.Color)) + "]";
                case Image image:
                    return "(image " + (image.Source as BitmapImage)?.UriSource + ")";
                case Popup popup:
                    return "popup at " + popup.HorizontalOffset + ":\n" + string.Join("\n", parts);
                case AppBar:
                    return "app bar:\n" + string.Join("\n", parts);
                case Grid grid when grid.Children.OfType<FrameworkElement>().Any(c => Grid.GetRow(c) + Grid.GetColumn(c) > 0):
                    return Table(grid);
                case StackPanel panel when panel.Orientation == Orientation.Horizontal:
                    return string.Join(" ", parts);
                default:
                    return string.Join("\n", parts);
            }
        }

        /// <summary>
        /// A grid whose children have rows and columns, as a table with the row numbers in front.
        /// </summary>
        private static string Table(Grid grid)
        {
            List<FrameworkElement> cells = grid.Children.OfType<FrameworkElement>().Where(IsShown).ToList();
            int width = cells.Max(c => Render(c).Length);
            return string.Join("\n", cells.GroupBy(Grid.GetRow).OrderBy(row => row.Key).Select(row =>
                row.Key + ": " + string.Join(" ", row.OrderBy(Grid.GetColumn).Select(c => Render(c).PadRight(width))).TrimEnd()));
        }

        private static string ColorName(Color color)
        {
            return typeof(Colors).GetProperties().FirstOrDefault(p => p.GetValue(null).Equals(color))?.Name ?? color.ToString();
        }
    }
}
