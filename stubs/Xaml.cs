// Stand-in for the Windows Runtime app platform: the XAML framework's elements, with only the
// members that SudokuWin8's code and XAML use. The tree keeps parents, so DataContext is
// inherited and bindings follow it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Windows.ApplicationModel.Activation;
using Windows.Foundation;
using Windows.System;
using Windows.UI.ApplicationSettings;
using Windows.UI.Core;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace Windows.UI.Xaml
{
    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Stretch
    }

    public struct Thickness
    {
        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left;
        public double Top;
        public double Right;
        public double Bottom;
    }

    public delegate Application ApplicationInitializationCallback(ApplicationInitializationCallbackParams p);

    public sealed class ApplicationInitializationCallbackParams
    {
    }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        /// <summary>
        /// Runs the app at the terminal: see <see cref="Host"/>.
        /// </summary>
        public static void Start(ApplicationInitializationCallback callback)
        {
            Host.Run(callback);
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        protected virtual void OnLaunched(LaunchActivatedEventArgs args)
        {
        }

        internal void Launch()
        {
            OnLaunched(new LaunchActivatedEventArgs());
        }
    }

    public sealed class Window
    {
        public static Window Current { get; internal set; }

        public UIElement Content { get; set; }

        /// <summary>
        /// Fixed at 1366 by 768 in this stub, where the platform reports the window's actual size.
        /// </summary>
        public Rect Bounds { get; } = new Rect { Width = 1366, Height = 768 };

        public CoreWindow CoreWindow { get; } = new CoreWindow();

        internal SettingsPane SettingsPane { get; } = new SettingsPane();

        internal bool Activated { get; private set; }

        /// <summary>
        /// Only a flag is set here, where the platform shows the window and brings it to the front.
        /// </summary>
        public void Activate()
        {
            Activated = true;
        }
    }

    public class DispatcherTimer
    {
        internal DateTime Due { get; private set; }

        public TimeSpan Interval { get; set; }

        public event EventHandler<object> Tick;

        public void Start()
        {
            // No dispatcher runs this timer here: it joins Host.Timers with a due time, and each
            // RaiseTick moves that time on by one Interval.
            Due = DateTime.UtcNow + Interval;
            if (!Host.Timers.Contains(this))
            {
                Host.Timers.Add(this);
            }
        }

        public void Stop()
        {
            Host.Timers.Remove(this);
        }

        internal void RaiseTick()
        {
            Due += Interval;
            Tick?.Invoke(this, null);
        }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class UIElement
    {
        public Visibility Visibility { get; set; }

        public event TappedEventHandler Tapped;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;

        /// <summary>
        /// Tapped is raised on this element only, where the platform's routed event bubbles up to
        /// the parents.
        /// </summary>
        internal void RaiseTapped()
        {
            Tapped?.Invoke(this, new TappedRoutedEventArgs());
        }

        /// <summary>
        /// KeyDown and KeyUp are raised together and on this element only, where the platform
        /// raises them separately as routed events that bubble up to the parents.
        /// </summary>
        internal void RaiseKey(VirtualKey key)
        {
            KeyDown?.Invoke(this, new KeyRoutedEventArgs(key));
            KeyUp?.Invoke(this, new KeyRoutedEventArgs(key));
        }
    }

    public class FrameworkElement : UIElement
    {
        private object dataContext;

        internal List<BindingExpression> Bindings { get; } = new List<BindingExpression>();
        internal int GridRow { get; set; }
        internal int GridColumn { get; set; }

        public string Name { get; set; }
        /// <summary>
        /// Width and Height start at 0 in this stub, unlike the platform, where an unset size is
        /// NaN.
        /// </summary>
        public double Width { get; set; }
        public double Height { get; set; }
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public FrameworkElement Parent { get; private set; }

        /// <summary>
        /// Inherited from the parent unless set here; setting it updates the bindings below.
        /// </summary>
        public object DataContext
        {
            get { return dataContext ?? Parent?.DataContext; }
            set
            {
                dataContext = value;
                UpdateBindings();
            }
        }

        public object FindName(string name)
        {
            return Name == name ? this : LogicalChildren().Select(c => c.FindName(name)).FirstOrDefault(found => found != null);
        }

        internal virtual IEnumerable<FrameworkElement> LogicalChildren()
        {
            return Enumerable.Empty<FrameworkElement>();
        }

        internal void Adopt(object child)
        {
            if (child is FrameworkElement element)
            {
                element.Parent = this;
                element.UpdateBindings();
            }
        }

        internal void UpdateBindings()
        {
            Bindings.ForEach(binding => binding.Attach());
            foreach (FrameworkElement child in LogicalChildren())
            {
                child.UpdateBindings();
            }
        }
    }
}

namespace Windows.UI.Xaml.Controls
{
    public enum Orientation
    {
        Vertical,
        Horizontal
    }

    public class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            owner.Adopt(item);
        }
    }

    [ContentProperty(Name = "Children")]
    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; }

        internal override IEnumerable<FrameworkElement> LogicalChildren()
        {
            return Children.OfType<FrameworkElement>();
        }
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public sealed class RowDefinition
    {
    }

    public sealed class ColumnDefinition
    {
    }

    public class Grid : Panel
    {
        public IList<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public IList<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        public static int GetRow(FrameworkElement element) { return element.GridRow; }
        public static void SetRow(FrameworkElement element, int value) { element.GridRow = value; }
        public static int GetColumn(FrameworkElement element) { return element.GridColumn; }
        public static void SetColumn(FrameworkElement element, int value) { element.GridColumn = value; }
    }

    public class Control : FrameworkElement
    {
        public Brush Background { get; set; }
    }

    [ContentProperty(Name = "Content")]
    public class ContentControl : Control
    {
        private object content;

        public object Content
        {
            get { return content; }
            set
            {
                content = value;
                Adopt(value);
            }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren()
        {
            return new[] { content }.OfType<FrameworkElement>();
        }
    }

    public class Button : ContentControl
    {
    }

    public class AppBar : ContentControl
    {
        public bool IsOpen { get; set; }
    }

    public class UserControl : ContentControl
    {
    }

    public class Page : UserControl
    {
        private AppBar bottomAppBar;

        public AppBar BottomAppBar
        {
            get { return bottomAppBar; }
            set
            {
                bottomAppBar = value;
                Adopt(value);
            }
        }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren()
        {
            return base.LogicalChildren().Concat(new[] { bottomAppBar }.OfType<FrameworkElement>());
        }
    }

    /// <summary>
    /// Navigating away from a page calls its OnNavigatedFrom, then the new page's OnNavigatedTo.
    /// </summary>
    public class Frame : ContentControl
    {
        /// <summary>
        /// Always returns true and keeps no back stack, and the NavigationEventArgs carry nothing,
        /// where the platform's give the page type and the parameter.
        /// </summary>
        public bool Navigate(Type sourcePageType)
        {
            (Content as Page)?.OnNavigatedFrom(new NavigationEventArgs());
            Page page = (Page)Activator.CreateInstance(sourcePageType);
            Content = page;
            page.OnNavigatedTo(new NavigationEventArgs());
            return true;
        }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
        public Brush Foreground { get; set; }
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    [ContentProperty(Name = "Child")]
    public class Border : FrameworkElement
    {
        private UIElement child;

        public Brush Background { get; set; }

        public UIElement Child
        {
            get { return child; }
            set
            {
                child = value;
                Adopt(value);
            }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren()
        {
            return new[] { child }.OfType<FrameworkElement>();
        }
    }
}

namespace Windows.UI.Xaml.Controls.Primitives
{
    /// <summary>
    /// Holds its child as a border does; the stand-in shares that part.
    /// </summary>
    public class Popup : Border
    {
        public bool IsOpen { get; set; }
        public bool IsLightDismissEnabled { get; set; }
        public double HorizontalOffset { get; set; }
    }
}

namespace Windows.UI.Xaml.Media
{
    public class Brush
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }
    }

    public class ImageSource
    {
    }
}

namespace Windows.UI.Xaml.Media.Imaging
{
    public sealed class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }
    }
}

namespace Windows.UI.Xaml.Input
{
    public delegate void TappedEventHandler(object sender, TappedRoutedEventArgs e);

    public delegate void KeyEventHandler(object sender, KeyRoutedEventArgs e);

    public sealed class TappedRoutedEventArgs
    {
    }

    public sealed class KeyRoutedEventArgs
    {
        internal KeyRoutedEventArgs(VirtualKey key)
        {
            Key = key;
        }

        public VirtualKey Key { get; }
    }
}

namespace Windows.UI.Xaml.Navigation
{
    public sealed class NavigationEventArgs
    {
    }
}

namespace Windows.UI.Xaml.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, string language);

        object ConvertBack(object value, Type targetType, object parameter, string language);
    }
}

namespace Windows.UI.Xaml.Markup
{
    /// <summary>
    /// Names the property that an element's XAML content goes to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public string Name;
    }
}
