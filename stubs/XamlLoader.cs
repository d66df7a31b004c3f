// Stand-in for the Windows Runtime app platform: builds a component's element tree from its .xaml
// at run time, as far as SudokuWin8's XAML needs: elements of the default namespace and of using:
// namespaces, attributes, property elements, content, x:Name, x:Key resources, event handlers,
// attached properties, {StaticResource K} and one-way {Binding Path, Converter=...}.
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace Windows.UI.Xaml
{
    internal sealed class XamlLoader
    {
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] XamlNamespaces =
            { "Windows.UI.Xaml", "Windows.UI.Xaml.Controls", "Windows.UI.Xaml.Controls.Primitives" };
        private static readonly Regex StaticResource = new Regex(@"^\{StaticResource (\w+)\}$");
        /// <summary>
        /// Markup extensions are matched only as this exact text: {Binding Name} or {Binding Name,
        /// Converter={StaticResource Key}} with this spacing, where the platform's parser also
        /// takes Path=, Mode= and other forms.
        /// </summary>
        private static readonly Regex Binding = new Regex(@"^\{Binding (\w+)(?:, Converter=\{StaticResource (\w+)\})?\}$");

        private readonly object component;

        private XamlLoader(object component)
        {
            this.component = component;
        }

        public static void Load(object component, Uri uri)
        {
            new XamlLoader(component).Fill(component, XDocument.Load(Host.AppFile(uri)).Root);
        }

        /// <summary>
        /// Turns a XAML text, or a bound value, into the type of the property it is given to.
        /// </summary>
        internal static object ConvertTo(object value, Type type)
        {
            string text = value as string;
            if (text == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            if (type == typeof(Brush))
            {
                // Only color names from Colors are read here, where the platform's XAML also takes
                // hex values such as #FFD3D3D3.
                return new SolidColorBrush((Color)typeof(Colors).GetProperty(text).GetValue(null));
            }
            if (type == typeof(ImageSource))
            {
                return new BitmapImage(new Uri(text));
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private void Fill(object target, XElement element)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                if (!attribute.IsNamespaceDeclaration && attribute.Name != X + "Class" && attribute.Name != X + "Key")
                {
                    SetAttribute(target, attribute.Name.LocalName, attribute.Value);
                }
            }

            foreach (XElement child in element.Elements())
            {
                // A property element such as Page.BottomAppBar, or else content, which goes to the
                // type's content property: a panel's Children, a control's Content, a Child.
                string[] parts = child.Name.LocalName.Split('.');
                if (parts.Length == 2)
                {
                    foreach (XElement value in child.Elements())
                    {
                        Put(target, target.GetType().GetProperty(parts[1]), value);
                    }
                }
                else
                {
                    string content = target.GetType().GetCustomAttribute<ContentPropertyAttribute>(true).Name;
                    Put(target, target.GetType().GetProperty(content), child);
                }
            }
        }

        private void Put(object target, PropertyInfo property, XElement element)
        {
            object value = Create(element);
            object current = property.GetValue(target);
            if (current is IDictionary dictionary)
            {
                dictionary[(string)element.Attribute(X + "Key")] = value;
            }
            else if (current is IList list)
            {
                list.Add(value);
            }
            else
            {
                property.SetValue(target, value);
            }
        }

        private object Create(XElement element)
        {
            object instance = Activator.CreateInstance(Resolve(element.Name));
            Fill(instance, element);
            return instance;
        }

        private static Type Resolve(XName name)
        {
            string[] namespaces = name.NamespaceName.StartsWith("using:")
                ? new[] { name.NamespaceName.Substring("using:".Length) }
                : XamlNamespaces;
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(assembly => namespaces.Select(n => assembly.GetType(n + "." + name.LocalName)))
                .First(type => type != null);
        }

        private void SetAttribute(object target, string name, string text)
        {
            string[] parts = name.Split('.');
            if (parts.Length == 2)
            {
                // An attached property such as Grid.Row, set through its owner's static setter.
                MethodInfo setter = Resolve(parts[0]).GetMethod("Set" + parts[1]);
                setter.Invoke(null, new[] { target, ConvertTo(text, setter.GetParameters()[1].ParameterType) });
                return;
            }

            EventInfo handledEvent = target.GetType().GetEvent(name);
            if (handledEvent != null)
            {
                MethodInfo handler = component.GetType().GetMethod(text, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                handledEvent.AddEventHandler(target, Delegate.CreateDelegate(handledEvent.EventHandlerType, component, handler));
                return;
            }

            PropertyInfo property = target.GetType().GetProperty(name);
            Match binding = Binding.Match(text);
            Match resource = StaticResource.Match(text);
            if (binding.Success)
            {
                var converter = binding.Groups[2].Success ? (IValueConverter)FindResource(binding.Groups[2].Value) : null;
                var expression = new BindingExpression((FrameworkElement)target, property, binding.Groups[1].Value, converter);
                ((FrameworkElement)target).Bindings.Add(expression);
                expression.Attach();
            }
            else
            {
                property.SetValue(target, resource.Success ? FindResource(resource.Groups[1].Value) : ConvertTo(text, property.PropertyType));
            }
        }

        private object FindResource(string key)
        {
            // Resources are looked up only in the loaded component's own dictionary, where the
            // platform also searches parent elements and the application's resources.
            return ((FrameworkElement)component).Resources[key];
        }
    }

    /// <summary>
    /// A one-way binding of a target property to a property of the DataContext that the target
    /// inherits, updated when that object raises PropertyChanged for it.
    /// </summary>
    internal sealed class BindingExpression
    {
        private readonly FrameworkElement target;
        private readonly PropertyInfo property;
        private readonly string path;
        private readonly IValueConverter converter;
        private INotifyPropertyChanged source;

        public BindingExpression(FrameworkElement target, PropertyInfo property, string path, IValueConverter converter)
        {
            this.target = target;
            this.property = property;
            this.path = path;
            this.converter = converter;
        }

        /// <summary>
        /// Follows the target's current DataContext, leaving the one it had before.
        /// </summary>
        public void Attach()
        {
            if (source != null)
            {
                source.PropertyChanged -= SourceChanged;
            }
            source = target.DataContext as INotifyPropertyChanged;
            if (source != null)
            {
                source.PropertyChanged += SourceChanged;
            }
            Update();
        }

        private void SourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == path)
            {
                Update();
            }
        }

        private void Update()
        {
            object context = target.DataContext;
            if (context == null)
            {
                return;
            }
            object value = context.GetType().GetProperty(path).GetValue(context);
            if (converter != null)
            {
                // The converter gets no parameter and an empty language here, and the binding
                // never writes back to its source.
                value = converter.Convert(value, property.PropertyType, null, "");
            }
            property.SetValue(target, XamlLoader.ConvertTo(value, property.PropertyType));
        }
    }
}
