// Stand-in for the Windows Phone 7.1 SDK's phone parts (Microsoft.Phone.Controls with the toolkit's
// ContextMenu and the HybridOrientationChangesFrame, Microsoft.Phone.Shell, Microsoft.Phone.Tasks,
// Microsoft.Phone.Net.NetworkInformation): frame, pages, pivot, app state, tiles, app bar and the
// launchers. What the phone would show is printed; nothing is sent anywhere.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : ContentControl
    {
        internal static PhoneApplicationFrame Created;

        public PhoneApplicationFrame()
        {
            Created = this;
        }

        public event NavigatedEventHandler Navigated;

        internal Uri Source { get; private set; }

        /// <summary>
        /// Builds the page of the URI from the app's XAML and hands it the query string.
        /// </summary>
        public bool Navigate(Uri source)
        {
            // Unlike the phone, where Navigate returns before the new page exists and Navigated
            // comes later, this stub builds the page, raises Navigated and calls OnNavigatedTo
            // before it returns true, and it keeps no back stack.
            string[] parts = source.OriginalString.Split(new[] { '?' }, 2);
            Dictionary<string, string> query = new Dictionary<string, string>();
            foreach (string pair in (parts.Length > 1 ? parts[1] : string.Empty).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] keyValue = pair.Split(new[] { '=' }, 2);
                query[keyValue[0]] = WebUtility.UrlDecode(keyValue.Length > 1 ? keyValue[1] : string.Empty);
            }
            Assembly assembly = Application.Current.GetType().Assembly;
            PhoneApplicationPage page = (PhoneApplicationPage)Activator.CreateInstance(assembly.GetType(XamlLoader.ClassOf(assembly, parts[0].TrimStart('/'))));
            page.NavigationContext = new NavigationContext(query);
            page.Parent = this;
            Content = page;
            Source = source;
            NavigationEventArgs args = new NavigationEventArgs();
            Navigated?.Invoke(this, args);
            page.NavigatedTo(args);
            return true;
        }
    }

    /// <summary>
    /// A third-party frame that animates orientation changes; here a plain frame.
    /// </summary>
    public class HybridOrientationChangesFrame : PhoneApplicationFrame
    {
        public TimeSpan Duration { get; set; }
    }

    public class PhoneApplicationPage : ContentControl
    {
        public NavigationContext NavigationContext { get; internal set; }

        public Microsoft.Phone.Shell.ApplicationBar ApplicationBar { get; set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        internal void NavigatedTo(NavigationEventArgs e)
        {
            OnNavigatedTo(e);
        }

        internal void NavigatedFrom(NavigationEventArgs e)
        {
            OnNavigatedFrom(e);
        }
    }

    public class Pivot : Selector
    {
        public Pivot()
        {
            SelectedIndex = 0;
        }

        public string Title { get; set; }
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    [ContentProperty("Items")]
    public class ContextMenu : FrameworkElement
    {
        public IList Items { get; } = new List<object>();
    }

    public class MenuItem : Button
    {
        public object Header { get; set; }
    }

    public static class ContextMenuService
    {
        private static readonly ConditionalWeakTable<DependencyObject, ContextMenu> _menus = new ConditionalWeakTable<DependencyObject, ContextMenu>();

        public static ContextMenu GetContextMenu(DependencyObject element)
        {
            ContextMenu menu;
            return _menus.TryGetValue(element, out menu) ? menu : null;
        }

        public static void SetContextMenu(DependencyObject element, ContextMenu value)
        {
            value.Parent = element as FrameworkElement;
            _menus.AddOrUpdate(element, value);
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
        internal ActivatedEventArgs(bool isApplicationInstancePreserved)
        {
            IsApplicationInstancePreserved = isApplicationInstancePreserved;
        }

        public bool IsApplicationInstancePreserved { get; }
    }

    /// <summary>
    /// The app's lifetime events and its State, which the phone keeps while the app is tombstoned.
    /// </summary>
    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IDictionary<string, object> State { get; internal set; } = new Dictionary<string, object>();

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ClosingEventArgs> Closing;

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        internal void Launch()
        {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        internal void Close()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
        }

        internal void Activate()
        {
            // IsApplicationInstancePreserved is always false here, as after tombstoning; the phone
            // gives true when the app was kept in memory.
            Activated?.Invoke(this, new ActivatedEventArgs(false));
        }

        internal void Deactivate()
        {
            Deactivated?.Invoke(this, new DeactivatedEventArgs());
        }
    }

    public abstract class ShellTileData
    {
        public string Title { get; set; }

        public Uri BackgroundImage { get; set; }

        public string BackTitle { get; set; }

        public string BackContent { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
    }

    /// <summary>
    /// The tiles on Start: the app's primary tile first, then the pinned ones.
    /// </summary>
    public class ShellTile
    {
        internal static List<ShellTile> Tiles;

        private static string _file;

        internal ShellTileData Data;

        internal ShellTile(Uri navigationUri, ShellTileData data)
        {
            NavigationUri = navigationUri;
            Data = data;
        }

        /// <summary>
        /// Reads the tiles kept in the phone's storage folder; a new phone has only the app's tile.
        /// </summary>
        internal static void UseFolder(string folder, Uri primary, string title)
        {
            _file = Path.Combine(folder, "Tiles.xml");
            Tiles = new List<ShellTile> { new ShellTile(primary, new StandardTileData { Title = title }) };
            if (File.Exists(_file))
            {
                using (FileStream file = File.OpenRead(_file))
                {
                    Tiles = ((List<string[]>)new DataContractSerializer(typeof(List<string[]>)).ReadObject(file)).Select(t => new ShellTile(new Uri(t[0], UriKind.Relative), new StandardTileData { Title = t[1], BackTitle = t[2], BackContent = t[3] })).ToList();
                }
            }
        }

        private static void Save()
        {
            using (FileStream file = File.Create(_file))
            {
                // BackgroundImage is not written, so it is lost after a restart, while the phone
                // keeps a tile's background.
                new DataContractSerializer(typeof(List<string[]>)).WriteObject(file, Tiles.Select(t => new[] { t.NavigationUri.OriginalString, t.Data.Title, t.Data.BackTitle, t.Data.BackContent }).ToList());
            }
        }

        public static IEnumerable<ShellTile> ActiveTiles
        {
            get { return Tiles.ToList(); }
        }

        public Uri NavigationUri { get; }

        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            // The phone throws InvalidOperationException when a tile with the same NavigationUri
            // already exists; this stub adds a second one.
            Tiles.Add(new ShellTile(navigationUri, initialData));
            Save();
            Emulator.Print("[tile pinned] " + Tiles.Last().Describe());
        }

        public void Update(ShellTileData data)
        {
            Data.Title = data.Title ?? Data.Title;
            Data.BackgroundImage = data.BackgroundImage ?? Data.BackgroundImage;
            Data.BackTitle = data.BackTitle ?? Data.BackTitle;
            Data.BackContent = data.BackContent ?? Data.BackContent;
            Save();
            Emulator.Print("[tile updated] " + Describe());
        }

        internal string Describe()
        {
            return NavigationUri + " \"" + Data.Title + "\"" + (Data.BackContent == null ? string.Empty : ", back: " + Data.BackTitle + ": " + Data.BackContent);
        }

        public void Delete()
        {
            Tiles.Remove(this);
            Save();
            Emulator.Print("[tile removed] " + NavigationUri);
        }
    }

    public class ApplicationBar
    {
        public IList Buttons { get; } = new List<object>();

        public IList MenuItems { get; } = new List<object>();
    }

    public class ApplicationBarMenuItem
    {
        public string Text { get; set; }

        public event EventHandler Click;

        internal void PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
    }
}

namespace Microsoft.Phone.Tasks
{
    public class EmailComposeTask
    {
        public string Body { get; set; }

        public void Show()
        {
            Emulator.Print("[email] " + Body);
        }
    }

    public class SmsComposeTask
    {
        public string Body { get; set; }

        public void Show()
        {
            Emulator.Print("[sms] " + Body);
        }
    }

    public class ShareStatusTask
    {
        public string Status { get; set; }

        public void Show()
        {
            Emulator.Print("[share] " + Status);
        }
    }

    public class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            Emulator.Print("[browser] " + Uri);
        }
    }

    public class MarketplaceReviewTask
    {
        public void Show()
        {
            Emulator.Print("[marketplace review] " + Emulator.Title);
        }
    }
}

namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkInterfaceType { None, Ethernet }

    public static class NetworkInterface
    {
        public static NetworkInterfaceType NetworkInterfaceType
        {
            // Only None or Ethernet is ever reported, whatever the connection; on a phone, Wi-Fi
            // and mobile networks have their own types.
            get { return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? NetworkInterfaceType.Ethernet : NetworkInterfaceType.None; }
        }
    }
}
