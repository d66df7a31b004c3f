// Stand-in for the Windows Runtime app platform: the parts outside the XAML framework that
// SudokuWin8 uses (app data, string resources, launch, the settings charm, the launcher, colours,
// the cursor), with only the members its files call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Windows.Foundation;
using Windows.UI.Popups;
using Windows.UI.Xaml;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

    /// <summary>
    /// Only Width and Height are kept, unlike Windows.Foundation.Rect, which also has X and Y and
    /// the edges derived from them.
    /// </summary>
    public struct Rect
    {
        public double Width { get; set; }
        public double Height { get; set; }
    }
}

namespace Windows.Storage
{
    public sealed class ApplicationData
    {
        public static ApplicationData Current { get; } = new ApplicationData();

        public ApplicationDataContainer LocalSettings { get; } = new ApplicationDataContainer();
    }

    public sealed class ApplicationDataContainer
    {
        public ApplicationDataContainerSettings Values { get; } =
            new ApplicationDataContainerSettings(Path.Combine(AppContext.BaseDirectory, "LocalSettings.txt"));
    }

    /// <summary>
    /// Keeps the settings in a file beside the program, a line "key, type, value" each, so that a
    /// value set in one run is there in the next. A missing key reads as null.
    /// </summary>
    public sealed class ApplicationDataContainerSettings
    {
        private readonly string file;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal ApplicationDataContainerSettings(string file)
        {
            this.file = file;
            if (File.Exists(file))
            {
                foreach (string[] parts in File.ReadAllLines(file).Select(line => line.Split('\t')))
                {
                    values[parts[0]] = Convert.ChangeType(parts[2], Type.GetType(parts[1]), CultureInfo.InvariantCulture);
                }
            }
        }

        public object this[string key]
        {
            get { return values.GetValueOrDefault(key); }
            set
            {
                values[key] = value;
                Save();
            }
        }

        public bool Remove(string key)
        {
            bool removed = values.Remove(key);
            Save();
            return removed;
        }

        private void Save()
        {
            File.WriteAllLines(file, values.Select(v =>
                v.Key + "\t" + v.Value.GetType() + "\t" + Convert.ToString(v.Value, CultureInfo.InvariantCulture)));
        }
    }
}

namespace Windows.ApplicationModel.Resources
{
    /// <summary>
    /// Reads the strings of Strings/en-US/Resources.resw beside the program; a missing key reads
    /// as an empty string.
    /// </summary>
    public sealed class ResourceLoader
    {
        private readonly Dictionary<string, string> strings;

        /// <summary>
        /// This stub always reads the en-US strings, whatever the user's language; the real
        /// ResourceLoader picks the best-matching language.
        /// </summary>
        public ResourceLoader()
        {
            strings = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Strings", "en-US", "Resources.resw"))
                .Root.Elements("data").ToDictionary(d => (string)d.Attribute("name"), d => (string)d.Element("value"));
        }

        public string GetString(string resource)
        {
            return strings.GetValueOrDefault(resource, "");
        }
    }
}

namespace Windows.ApplicationModel.Activation
{
    /// <summary>
    /// Empty in this stub, unlike the real class, which carries launch details such as the
    /// arguments; App reads none of them.
    /// </summary>
    public sealed class LaunchActivatedEventArgs
    {
    }
}

namespace Windows.UI.Popups
{
    public interface IUICommand
    {
        string Label { get; }
    }

    public delegate void UICommandInvokedHandler(IUICommand command);
}

namespace Windows.UI.ApplicationSettings
{
    /// <summary>
    /// The settings charm of the current window. Each opening asks the app for its commands anew.
    /// </summary>
    public sealed class SettingsPane
    {
        public event TypedEventHandler<SettingsPane, SettingsPaneCommandsRequestedEventArgs> CommandsRequested;

        public static SettingsPane GetForCurrentView()
        {
            return Window.Current.SettingsPane;
        }

        internal IList<SettingsCommand> Open()
        {
            var args = new SettingsPaneCommandsRequestedEventArgs();
            CommandsRequested?.Invoke(this, args);
            return args.Request.ApplicationCommands;
        }
    }

    public sealed class SettingsPaneCommandsRequestedEventArgs
    {
        public SettingsPaneCommandsRequest Request { get; } = new SettingsPaneCommandsRequest();
    }

    public sealed class SettingsPaneCommandsRequest
    {
        public IList<SettingsCommand> ApplicationCommands { get; } = new List<SettingsCommand>();
    }

    public sealed class SettingsCommand : IUICommand
    {
        /// <summary>
        /// The id is ignored here, unlike the real SettingsCommand, which keeps it as its Id.
        /// </summary>
        public SettingsCommand(object settingsCommandId, string label, UICommandInvokedHandler handler)
        {
            Label = label;
            Invoked = handler;
        }

        public string Label { get; }

        public UICommandInvokedHandler Invoked { get; }
    }
}

namespace Windows.System
{
    public static class Launcher
    {
        /// <summary>
        /// There is no browser here: the host says which address it was asked to open.
        /// </summary>
        public static Task<bool> LaunchUriAsync(Uri uri)
        {
            Host.Say("launcher opens " + uri);
            return Task.FromResult(true);
        }
    }

    /// <summary>
    /// Only the keys the app checks are declared, with their real values; Windows.System.VirtualKey
    /// has many more, and Host.Do reports any other key name as an unknown action.
    /// </summary>
    public enum VirtualKey
    {
        Back = 8,
        Delete = 46,
        Number1 = 49, Number2, Number3, Number4, Number5, Number6, Number7, Number8, Number9,
        N = 78,
        NumberPad1 = 97, NumberPad2, NumberPad3, NumberPad4, NumberPad5, NumberPad6, NumberPad7, NumberPad8, NumberPad9
    }
}

namespace Windows.UI
{
    public struct Color
    {
        public byte A;
        public byte R;
        public byte G;
        public byte B;

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        public override string ToString()
        {
            return "#" + A.ToString("X2") + R.ToString("X2") + G.ToString("X2") + B.ToString("X2");
        }
    }

    /// <summary>
    /// This stub has only six named colours, unlike Windows.UI.Colors, which names many more;
    /// Host.ColorName prints any colour not listed here as #AARRGGBB hex.
    /// </summary>
    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color LightGray { get { return Color.FromArgb(255, 211, 211, 211); } }
        public static Color LightPink { get { return Color.FromArgb(255, 255, 182, 193); } }
        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Yellow { get { return Color.FromArgb(255, 255, 255, 0); } }
    }

    public static class ColorHelper
    {
        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return Color.FromArgb(a, r, g, b);
        }
    }
}

namespace Windows.UI.Core
{
    public enum CoreCursorType
    {
        Arrow
    }

    public sealed class CoreCursor
    {
        public CoreCursor(CoreCursorType type, uint id)
        {
            Type = type;
        }

        public CoreCursorType Type { get; }
    }

    public sealed class CoreWindow
    {
        public CoreCursor PointerCursor { get; set; }
    }
}

// MainPage.xaml.cs names these namespaces in its usings without using a type of theirs.
namespace Windows.ApplicationModel.Core { internal static class NamespaceHolder { } }
namespace Windows.ApplicationModel.DataTransfer { internal static class NamespaceHolder { } }
namespace Windows.UI.ViewManagement { internal static class NamespaceHolder { } }
namespace Windows.UI.Xaml.Shapes { internal static class NamespaceHolder { } }
