// Stand-in for Silverlight for Windows Phone 7.1's controls (System.Windows.Controls and
// System.Windows.Controls.Primitives): the controls that the app's pages use, without layout or
// drawing. The phone program focuses, types, taps and selects through the internal members.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    /// <summary>
    /// Has no AddedItems or RemovedItems in this stub, unlike Silverlight's
    /// SelectionChangedEventArgs, which lists the items that entered and left the selection.
    /// </summary>
    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class Control : FrameworkElement
    {
        public FontFamily FontFamily { get; set; }

        public FontStyle FontStyle { get; set; }

        public event RoutedEventHandler GotFocus;

        protected virtual void OnGotFocus(RoutedEventArgs e)
        {
            GotFocus?.Invoke(this, e);
        }

        protected virtual void OnLostFocus(RoutedEventArgs e)
        {
        }

        internal void Focus(bool focused)
        {
            if (focused)
            {
                OnGotFocus(new RoutedEventArgs());
            }
            else
            {
                OnLostFocus(new RoutedEventArgs());
            }
        }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        public object Content { get; set; }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return Content is FrameworkElement ? new[] { (FrameworkElement)Content } : Enumerable.Empty<FrameworkElement>(); }
        }
    }

    public class ScrollViewer : ContentControl
    {
        public double ExtentHeight { get; private set; }

        public double ViewportHeight { get; private set; }

        public double VerticalOffset { get; private set; }

        /// <summary>
        /// This stub takes the offset as given and never sets ExtentHeight or ViewportHeight, so
        /// both stay 0. Silverlight measures both from layout and limits the offset to the
        /// scrollable range.
        /// </summary>
        public void ScrollToVerticalOffset(double offset)
        {
            VerticalOffset = offset;
        }
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        internal void PerformClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class HyperlinkButton : Button
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = string.Empty;

        public FontFamily FontFamily { get; set; }
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = string.Empty;

        public TextAlignment TextAlignment { get; set; }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public IList Children { get; } = new List<UIElement>();

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return Children.OfType<FrameworkElement>(); }
        }
    }

    public class StackPanel : Panel
    {
    }

    public class Grid : Panel
    {
    }

    /// <summary>
    /// Items given in XAML or through ItemsSource; an item's template is built when it is shown.
    /// </summary>
    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        private IEnumerable _itemsSource;

        public IList Items { get; private set; } = new List<object>();

        public DataTemplate ItemTemplate { get; set; }

        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                _itemsSource = value;
                Items = value == null ? new List<object>() : value.Cast<object>().ToList();
                OnItemsChanged();
            }
        }

        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return Items.OfType<FrameworkElement>(); }
        }

        protected virtual void OnItemsChanged()
        {
        }

        internal FrameworkElement ContainerFor(int index)
        {
            object item = Items[index];
            if (item is FrameworkElement)
            {
                return (FrameworkElement)item;
            }
            return ItemTemplate.LoadContent(item, this);
        }
    }

    public class ListBox : Selector
    {
    }
}

namespace System.Windows.Controls.Primitives
{
    public class Selector : ItemsControl
    {
        private int _selectedIndex = -1;

        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (_selectedIndex != value)
                {
                    _selectedIndex = value;
                    SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
                }
            }
        }

        public object SelectedItem
        {
            get { return _selectedIndex >= 0 && _selectedIndex < Items.Count ? Items[_selectedIndex] : null; }
        }

        protected override void OnItemsChanged()
        {
            SelectedIndex = -1;
        }
    }
}
