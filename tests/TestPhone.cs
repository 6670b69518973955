using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelnoNo.Tests
{
    /// <summary>
    /// A phone with the app on it, as the start command runs it: its screen captured and the
    /// Translator replacement, started once on a free loopback port, as its proxy.
    /// </summary>
    public sealed class TestPhone : IDisposable
    {
        private static readonly Lazy<int> _translatorPort = new Lazy<int>(() =>
        {
            int port = FreePort();
            Translator.Program.Start(port);
            return port;
        });

        private readonly StringWriter _screen = new StringWriter();

        public TestPhone(string storage = null)
        {
            UseProxy(_translatorPort.Value);
            Storage = storage ?? Directory.CreateTempSubdirectory().FullName;
            Emulator.Screen = _screen;
            Emulator = new Emulator(AppContext.BaseDirectory, Storage);
        }

        public Emulator Emulator { get; }

        public string Storage { get; }

        public string Screen
        {
            get
            {
                lock (_screen)
                {
                    return _screen.ToString();
                }
            }
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static void UseProxy(int port)
        {
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        /// <summary>
        /// Starts the app, from its tile or from the page URI of a pinned one, and waits for its
        /// language list.
        /// </summary>
        public string Launch(string page = null)
        {
            Emulator.Launch(page == null ? null : new Uri(page, UriKind.Relative));
            return ShowWhen("0: * English (English)");
        }

        /// <summary>
        /// Does the user's action and returns what it printed.
        /// </summary>
        public string Do(string action)
        {
            int start = Screen.Length;
            Emulator.Do(action);
            return Screen.Substring(start);
        }

        public string ShowWhen(string text)
        {
            for (int i = 0; i < 300; i++)
            {
                string shown = Do("show");
                if (shown.Contains(text))
                {
                    return shown;
                }
                Thread.Sleep(100);
            }
            throw new TimeoutException("The screen never showed " + text + ":\n" + Screen);
        }

        public void WaitFor(string text, int times = 1)
        {
            for (int i = 0; i < 300 && Count(text) < times; i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(Count(text) >= times, "The phone never printed " + text + ":\n" + Screen);
        }

        public int Count(string text)
        {
            return Regex.Matches(Screen, Regex.Escape(text)).Count;
        }

        /// <summary>
        /// Translates text from the first list's item from to the second list's item to.
        /// </summary>
        public string Translate(int from, int to, string text, string translation)
        {
            Do("select FromList " + from);
            Do("select ToList " + to);
            Do("type FromTextBox " + text);
            Do("tap translate");
            return ShowWhen("ToTextBlock: " + translation);
        }

        public void Dispose()
        {
            if (Guide.IsVisible)
            {
                Emulator.Answer(1);
            }
            Emulator.Do("back");
        }
    }
}
