// Stand-in for Silverlight for Windows Phone 7.1 (System.Windows, System.Windows.Media,
// System.Windows.Markup): only the members that the app and its XAML use. There is no layout and
// no drawing; the phone program prints what the screen shows.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public enum FlowDirection { LeftToRight, RightToLeft }

    public enum TextAlignment { Center, Left, Right, Justify }

    public enum FontStyle { Normal, Oblique, Italic }

    public enum MessageBoxButton { OK }

    public enum MessageBoxResult { None, OK }

    public static class FontStyles
    {
        public static FontStyle Normal { get { return FontStyle.Normal; } }

        public static FontStyle Italic { get { return FontStyle.Italic; } }
    }

    public struct Point
    {
        public Point(double x, double y) : this()
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class DependencyObject
    {
        public Dispatcher Dispatcher { get { return Dispatcher.Ui; } }
    }

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }

        public void UpdateLayout()
        {
        }

        /// <summary>
        /// Nothing is laid out, so every element sits at the same place.
        /// </summary>
        public GeneralTransform TransformToVisual(UIElement visual)
        {
            return new GeneralTransform();
        }
    }

    /// <summary>
    /// Name, resources, inherited DataContext and the bindings that the XAML gave this element.
    /// </summary>
    public class FrameworkElement : UIElement
    {
        private object _dataContext;

        internal readonly List<KeyValuePair<PropertyInfo, Binding>> Bindings = new List<KeyValuePair<PropertyInfo, Binding>>();

        internal Dictionary<string, object> NameScope;

        public string Name { get; set; }

        public FrameworkElement Parent { get; internal set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public FlowDirection FlowDirection { get; set; }

        public object DataContext
        {
            get { return _dataContext ?? Parent?.DataContext; }
            set
            {
                _dataContext = value;
                UpdateBindings();
            }
        }

        internal virtual IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return Enumerable.Empty<FrameworkElement>(); }
        }

        public object FindName(string name)
        {
            for (FrameworkElement e = this; e != null; e = e.Parent)
            {
                if (e.NameScope != null)
                {
                    object found;
                    return e.NameScope.TryGetValue(name, out found) ? found : null;
                }
            }
            return null;
        }

        internal void UpdateBindings()
        {
            // Each binding is read only when DataContext is set or loading ends; unlike
            // Silverlight, later changes on the source, such as INotifyPropertyChanged events, do
            // not reach the target.
            foreach (KeyValuePair<PropertyInfo, Binding> binding in Bindings)
            {
                object value = binding.Value.Source ?? DataContext;
                foreach (string step in (binding.Value.Path ?? string.Empty).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    value = value?.GetType().GetProperty(step)?.GetValue(value);
                }
                if (value != null || !binding.Key.PropertyType.IsValueType)
                {
                    binding.Key.SetValue(this, value);
                }
            }
            foreach (FrameworkElement child in LogicalChildren)
            {
                child.UpdateBindings();
            }
        }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    /// <summary>
    /// Keeps its XAML; the phone builds it per item when the item is shown or held.
    /// </summary>
    public class DataTemplate
    {
        internal XElement Content;

        internal object Component;

        internal FrameworkElement LoadContent(object item, FrameworkElement parent)
        {
            return XamlLoader.LoadTemplate(this, item, parent);
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; }

        public bool Handled { get; set; }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
            Resources.Add("PhoneFontFamilyNormal", new FontFamily("Segoe WP"));
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        public UIElement RootVisual { get; set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        /// <summary>
        /// Returns whether a handler marked the exception handled.
        /// </summary>
        internal bool RaiseUnhandledException(Exception ex)
        {
            ApplicationUnhandledExceptionEventArgs args = new ApplicationUnhandledExceptionEventArgs(ex, false);
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            // Unlike Silverlight, which blocks until the user closes the box, this returns OK at
            // once.
            Emulator.Print("[message] " + caption + ": " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }

    public static class Clipboard
    {
        public static void SetText(string text)
        {
            Emulator.Print("[clipboard] " + text);
        }
    }
}

namespace System.Windows.Media
{
    public class FontFamily
    {
        public FontFamily(string familyName)
        {
            Source = familyName;
        }

        public string Source { get; }
    }

    public class GeneralTransform
    {
        public Point Transform(Point point)
        {
            return point;
        }
    }
}

namespace System.Windows.Markup
{
    /// <summary>
    /// Names the property that a XAML element's child elements go to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace System.Windows.Data
{
    /// <summary>
    /// A {Binding} of the XAML: a property path, read from Source or from the DataContext.
    /// </summary>
    public class Binding
    {
        public string Path { get; set; }

        public object Source { get; set; }
    }
}
