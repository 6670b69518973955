// Stand-in for a Windows Phone 7.1 device running the app: reads the app's WMAppManifest.xml,
// creates its App class, raises the lifetime events, navigates to its pages, then takes the user's
// actions one line at a time and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.GamerServices;

public class Emulator
{
    /// <summary>
    /// Where the phone's screen is printed, under a lock on the writer.
    /// </summary>
    public static TextWriter Screen = Console.Out;

    internal static string Title;

    private readonly string _appFile;

    private readonly string _appType;

    private readonly string _storageFolder;

    private readonly Uri _defaultPage;

    private readonly Dispatcher _dispatcher;

    private Application _app;

    private PhoneApplicationFrame _frame;

    private MemoryStream _tombstoneState;

    private Uri _tombstonePage;

    /// <summary>
    /// A phone with the app of appFolder installed; storageFolder is its storage, so the same
    /// folder next time is the same phone.
    /// </summary>
    public Emulator(string appFolder, string storageFolder)
    {
        XElement manifest = XElement.Load(Path.Combine(appFolder, "WMAppManifest.xml"));
        Title = (string)manifest.Descendants("App").First().Attribute("Title");
        _defaultPage = new Uri("/" + (string)manifest.Descendants("DefaultTask").First().Attribute("NavigationPage"), UriKind.Relative);
        _appFile = Path.GetFullPath(Path.Combine(appFolder, (string)manifest.Attribute("EntryPointAssembly") + ".dll"));
        _appType = (string)manifest.Attribute("EntryPointType");
        _storageFolder = storageFolder;
        IsolatedStorageSettings.UseFolder(storageFolder);
        ShellTile.UseFolder(storageFolder, _defaultPage, Title);
        Dispatcher.Ui = _dispatcher = new Dispatcher(Unhandled);
    }

    /// <summary>
    /// Usage: WindowsPhone APP-FOLDER STORAGE-FOLDER; the user's actions come from standard input.
    /// </summary>
    public static void Main(string[] args)
    {
        Emulator phone = new Emulator(args[0], args[1]);
        Print("Actions: show, tap LABEL|NAME, type NAME TEXT, select NAME INDEX, hold NAME INDEX LABEL, answer N, wait SECONDS, back, start, resume, tiles, tile N, quit");
        phone.Launch(null);
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (Console.IsInputRedirected)
            {
                Print("> " + line);
            }
            phone.Do(line);
        }
    }

    public static void Print(string text)
    {
        lock (Screen)
        {
            Screen.WriteLine(text);
            Screen.Flush();
        }
    }

    /// <summary>
    /// The user presses button 1 or 2 of the message box that is open.
    /// </summary>
    public static void Answer(int button)
    {
        Guide.Press(button);
    }

    private PhoneApplicationPage Page
    {
        get
        {
            CheckRunning();
            return (PhoneApplicationPage)_frame.Content;
        }
    }

    private void CheckRunning()
    {
        if (_frame == null)
        {
            throw new InvalidOperationException("the app is not running");
        }
    }

    /// <summary>
    /// Starts the app as its tile does: a new instance, Launching, then the tile's page.
    /// </summary>
    public void Launch(Uri page)
    {
        Run(() =>
        {
            Create();
            PhoneApplicationService.Current.Launch();
            _frame.Navigate(page ?? _defaultPage);
        });
    }

    /// <summary>
    /// Does one of the user's actions (see Main) and waits until the app has handled it.
    /// </summary>
    public void Do(string line)
    {
        string[] words = line.Trim().Split(' ');
        try
        {
            switch (words[0])
            {
                case "show":
                    Show();
                    break;
                case "tap":
                    Tap(Rest(line, 1));
                    break;
                case "type":
                    TextBox box = (TextBox)Find(words[1]);
                    string text = Rest(line, 2);
                    Run(() =>
                    {
                        box.Focus(true);
                        box.Text = text;
                        box.Focus(false);
                    });
                    break;
                case "select":
                    Selector selector = (Selector)Find(words[1]);
                    Run(() => selector.SelectedIndex = int.Parse(words[2]));
                    break;
                case "hold":
                    Hold((ItemsControl)Find(words[1]), int.Parse(words[2]), Rest(line, 3));
                    break;
                case "answer":
                    if (!Guide.IsVisible)
                    {
                        throw new InvalidOperationException("no message box is open");
                    }
                    Answer(int.Parse(words[1]));
                    _dispatcher.WaitIdle();
                    break;
                case "wait":
                    Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], CultureInfo.InvariantCulture)));
                    _dispatcher.WaitIdle();
                    break;
                case "back":
                    CheckRunning();
                    // Back always ends the app here, even with pages of the app behind on the
                    // stack. On a phone, Back returns to the app's previous page and closes the
                    // app only from its first page.
                    Run(() =>
                    {
                        Leave();
                        PhoneApplicationService.Current.Close();
                        End("[app closed]");
                    });
                    break;
                case "start":
                    CheckRunning();
                    Run(Deactivate);
                    break;
                case "resume":
                    Run(Resume);
                    break;
                case "tiles":
                    for (int i = 0; i < ShellTile.Tiles.Count; i++)
                    {
                        Print((i + 1) + ": " + ShellTile.Tiles[i].Describe());
                    }
                    break;
                case "tile":
                    Uri tilePage = ShellTile.Tiles[int.Parse(words[1]) - 1].NavigationUri;
                    if (_frame != null)
                    {
                        Run(Deactivate);
                    }
                    _tombstoneState = null;
                    Launch(tilePage);
                    break;
                case "":
                    break;
                default:
                    throw new InvalidOperationException("unknown action");
            }
        }
        catch (Exception ex)
        {
            Print("Cannot do \"" + line.Trim() + "\": " + ex.Message);
        }
    }

    private static string Rest(string line, int words)
    {
        return line.Trim().Split(new[] { ' ' }, words + 1)[words];
    }

    private void Run(Action action)
    {
        _dispatcher.BeginInvoke(action);
        _dispatcher.WaitIdle();
    }

    /// <summary>
    /// Creates the app in a process of its own: its assembly loaded anew, so nothing static of an
    /// earlier run is left, and its settings read again.
    /// </summary>
    private void Create()
    {
        Assembly app = new AssemblyLoadContext("app").LoadFromAssemblyPath(_appFile);
        IsolatedStorageSettings.UseFolder(_storageFolder);
        _app = (Application)Activator.CreateInstance(app.GetType(_appType));
        _frame = PhoneApplicationFrame.Created;
    }

    private void End(string message)
    {
        _app = null;
        _frame = null;
        Print(message);
    }

    private void Unhandled(Exception ex)
    {
        if (_app == null || !_app.RaiseUnhandledException(ex))
        {
            End("[app closed] unhandled " + ex.GetType().Name + ": " + ex.Message);
        }
    }

    private void Leave()
    {
        Page.NavigatedFrom(new NavigationEventArgs());
    }

    /// <summary>
    /// Start always tombstones here: State is written out and the instance is dropped, so resume
    /// always builds a new one. Windows Phone 7.1 first keeps a deactivated app dormant in memory
    /// and tombstones it only when the system needs that memory.
    /// </summary>
    private void Deactivate()
    {
        Leave();
        PhoneApplicationService.Current.Deactivate();
        _tombstoneState = new MemoryStream();
        IsolatedStorageSettings.Write(_tombstoneState, new Dictionary<string, object>(PhoneApplicationService.Current.State));
        _tombstonePage = _frame.Source;
        End("[Start] the app is tombstoned");
    }

    /// <summary>
    /// Comes back to a tombstoned app: a new process whose App gets the State the old one left.
    /// </summary>
    private void Resume()
    {
        if (_tombstoneState == null)
        {
            throw new InvalidOperationException("no app to resume");
        }
        Create();
        _tombstoneState.Position = 0;
        PhoneApplicationService.Current.State = IsolatedStorageSettings.Read(_tombstoneState);
        _tombstoneState = null;
        PhoneApplicationService.Current.Activate();
        _frame.Navigate(_tombstonePage);
    }

    private FrameworkElement Find(string name)
    {
        FrameworkElement element = Page.FindName(name) as FrameworkElement;
        if (element == null)
        {
            throw new InvalidOperationException("no element " + name);
        }
        return element;
    }

    private void Tap(string target)
    {
        ApplicationBar bar = Page.ApplicationBar ?? new ApplicationBar();
        ApplicationBarMenuItem item = bar.Buttons.Cast<ApplicationBarMenuItem>().Concat(bar.MenuItems.Cast<ApplicationBarMenuItem>()).FirstOrDefault(b => b.Text == target);
        if (item != null)
        {
            Run(item.PerformClick);
        }
        else
        {
            Run(((Button)Find(target)).PerformClick);
        }
    }

    private void Hold(ItemsControl list, int index, string label)
    {
        ContextMenu menu = Descendants(list.ContainerFor(index)).Select(ContextMenuService.GetContextMenu).First(m => m != null);
        MenuItem item = menu.Items.OfType<MenuItem>().FirstOrDefault(m => (string)m.Header == label);
        if (item == null)
        {
            throw new InvalidOperationException("the menu has " + string.Join(", ", menu.Items.OfType<MenuItem>().Select(m => m.Header)));
        }
        Run(item.PerformClick);
    }

    private static IEnumerable<FrameworkElement> Descendants(FrameworkElement element)
    {
        return new[] { element }.Concat(element.LogicalChildren.SelectMany(Descendants));
    }

    private void Show()
    {
        StringBuilder screen = new StringBuilder("== " + Title + " ==\n");
        Describe(Page, screen);
        ApplicationBar bar = Page.ApplicationBar;
        if (bar != null)
        {
            screen.AppendLine("app bar: " + string.Join(" ", bar.Buttons.Cast<ApplicationBarMenuItem>().Select(b => "[" + b.Text + "]")) + " ... " + string.Join(", ", bar.MenuItems.Cast<ApplicationBarMenuItem>().Select(b => b.Text)));
        }
        Print(screen.ToString().TrimEnd());
    }

    /// <summary>
    /// Prints the visible named elements; a pivot shows its selected item, a list its items as
    /// their template shows them, the selected one marked with "&gt;".
    /// </summary>
    private static void Describe(FrameworkElement element, StringBuilder screen)
    {
        if (element.Visibility == Visibility.Collapsed)
        {
            return;
        }
        Selector selector = element as Selector;
        if (element is Pivot)
        {
            screen.AppendLine(element.Name + ": " + string.Join(" ", selector.Items.Cast<PivotItem>().Select((p, i) => i == selector.SelectedIndex ? "[" + p.Header + "]" : p.Header)));
            Describe((FrameworkElement)selector.SelectedItem, screen);
            return;
        }
        if (selector != null)
        {
            screen.AppendLine(element.Name + ":");
            for (int i = 0; i < selector.Items.Count; i++)
            {
                string text = string.Join(" | ", Descendants(selector.ContainerFor(i)).OfType<TextBlock>().Select(t => t.Text).Where(t => t.Trim().Length > 0));
                screen.AppendLine((i == selector.SelectedIndex ? "  > " : "    ") + i + ": " + text);
            }
            return;
        }
        object shown = element is TextBox ? ((TextBox)element).Text : element is TextBlock ? ((TextBlock)element).Text : (element as Button)?.Content;
        if (element.Name != null && shown != null)
        {
            screen.AppendLine(element.Name + ": " + shown + (element.FlowDirection == FlowDirection.RightToLeft ? " (right to left)" : string.Empty));
        }
        foreach (FrameworkElement child in element.LogicalChildren)
        {
            Describe(child, screen);
        }
    }
}
