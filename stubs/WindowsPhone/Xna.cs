// Stand-in for XNA on Windows Phone 7.1 (Microsoft.Xna.Framework.GamerServices' Guide message box
// and Microsoft.Xna.Framework.Audio's SoundEffect): the box is printed and waits for the phone's
// user to press a button; a sound is read from its WAV header and said, not heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { None }

    public class GuideAlreadyVisibleException : Exception
    {
    }

    public static class Guide
    {
        private static readonly object _gate = new object();

        private static TaskCompletionSource<int?> _open;

        public static bool IsVisible
        {
            get { return _open != null; }
        }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            TaskCompletionSource<int?> box = new TaskCompletionSource<int?>(state);
            lock (_gate)
            {
                if (_open != null)
                {
                    throw new GuideAlreadyVisibleException();
                }
                _open = box;
            }
            box.Task.ContinueWith(task => callback(task));
            Emulator.Print("[message box] " + title + "\n" + text + "\n" + string.Join("  ", buttons.Select((b, i) => "(" + (i + 1) + ") " + b)));
            return box.Task;
        }

        /// <summary>
        /// Blocks until the user presses a button; returns its index.
        /// </summary>
        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((Task<int?>)result).Result;
        }

        /// <summary>
        /// The phone's user presses button 1 or 2 of the open box.
        /// </summary>
        internal static void Press(int button)
        {
            TaskCompletionSource<int?> box;
            lock (_gate)
            {
                box = _open;
                _open = null;
            }
            box?.SetResult(button - 1);
        }
    }
}

namespace Microsoft.Xna.Framework.Audio
{
    public class SoundEffect
    {
        private readonly int _channels;

        private readonly int _sampleRate;

        private SoundEffect(int channels, int sampleRate, TimeSpan duration)
        {
            _channels = channels;
            _sampleRate = sampleRate;
            Duration = duration;
        }

        public TimeSpan Duration { get; }

        /// <summary>
        /// Reads a PCM WAV: its "fmt " chunk for the format and its "data" chunk for the length.
        /// </summary>
        public static SoundEffect FromStream(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF" || Encoding.ASCII.GetString(reader.ReadBytes(8), 4, 4) != "WAVE")
            {
                throw new ArgumentException("Not a WAV stream.");
            }
            int channels = 0, sampleRate = 0, byteRate = 0;
            while (true)
            {
                string chunk = Encoding.ASCII.GetString(reader.ReadBytes(4));
                int size = reader.ReadInt32();
                if (chunk == "data")
                {
                    return new SoundEffect(channels, sampleRate, TimeSpan.FromSeconds((double)size / byteRate));
                }
                byte[] body = reader.ReadBytes(size);
                if (chunk == "fmt ")
                {
                    channels = BitConverter.ToInt16(body, 2);
                    sampleRate = BitConverter.ToInt32(body, 4);
                    byteRate = BitConverter.ToInt32(body, 8);
                }
            }
        }

        public bool Play()
        {
            Emulator.Print(string.Format("[sound] playing {0:0.00} s of speech, {1} Hz, {2} channel(s)", Duration.TotalSeconds, _sampleRate, _channels));
            return true;
        }
    }
}
