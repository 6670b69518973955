/*
 * Calls the app's TranslationService directly against the Translator service that TestPhone
 * starts, turning its completion events into tasks that the tests wait on for up to 30 seconds. It
 * checks the fetched language list, a translation and a refused pair, and the WAV that speech
 * returns. It also checks how fetching behaves when the proxy points at a port nothing listens on:
 * one warning box, retries until a service comes up on that port, and the spoken-language flags
 * kept.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace VelnoNo.Tests
{
    /// <summary>
    /// The app's TranslationService against the Translator replacement.
    /// </summary>
    public class TranslationServiceTests
    {
        /// <summary>
        /// Subscribes before starting the fetch so that an early DoneFetching is not missed;
        /// TrySetResult lets later raises pass without throwing.
        /// </summary>
        private static List<MyCultureInfo> Fetch(TranslationService service)
        {
            TaskCompletionSource<List<MyCultureInfo>> fetched = new TaskCompletionSource<List<MyCultureInfo>>();
            service.DoneFetching += (s, e) => fetched.TrySetResult(e.Result);
            service.FetchTranslationLanguages();
            Assert.True(fetched.Task.Wait(30000), "DoneFetching was not raised");
            return fetched.Task.Result;
        }

        /// <summary>
        /// Waits on DonePlayback when playback is true, otherwise on DoneTranslating, and returns
        /// that event's arguments, so a failed call's Error is returned too.
        /// </summary>
        private static OpenReadCompletedEventArgs Completed(System.Action<TranslationService> start, bool playback)
        {
            TranslationService service = new TranslationService();
            TaskCompletionSource<OpenReadCompletedEventArgs> done = new TaskCompletionSource<OpenReadCompletedEventArgs>();
            if (playback)
            {
                service.DonePlayback += (s, e) => done.TrySetResult(e);
            }
            else
            {
                service.DoneTranslating += (s, e) => done.TrySetResult(e);
            }
            start(service);
            Assert.True(done.Task.Wait(30000), "the call did not complete");
            return done.Task.Result;
        }

        [Fact]
        public void LanguageListHasTheInstalledPairsLanguages()
        {
            // TestPhone is created only for its proxy and service setup.
            using (new TestPhone())
            {
                List<MyCultureInfo> languages = Fetch(new TranslationService());
                Assert.Equal(new[] { "en", "es", "fr" }, languages.Select(l => l.Name));
                Assert.Equal(new[] { "Spanish", "español" }, new[] { languages[1].EnglishName, languages[1].NativeName });
                Assert.All(languages, l => Assert.True(l.CanListen));
            }
        }

        [Fact]
        public void TranslateAnswersTheTranslationOrRefusesThePair()
        {
            using (new TestPhone())
            {
                // Target comes second and source third: English "good morning" to Spanish.
                OpenReadCompletedEventArgs translated = Completed(s => s.TranslateThis("good morning", "es", "en"), false);
                // The body is a string serialized by DataContractSerializer.
                Assert.Equal("buenos días", new DataContractSerializer(typeof(string)).ReadObject(translated.Result));

                OpenReadCompletedEventArgs refused = Completed(s => s.TranslateThis("hola", "es", "es"), false);
                Assert.Equal(HttpStatusCode.BadRequest, ((HttpWebResponse)((WebException)refused.Error).Response).StatusCode);
                // A refused pair counts as an error, not as a cancellation.
                Assert.False(TranslationService.IsCancellation(refused));
            }
        }

        [Fact]
        public void SpeakAnswersAWav()
        {
            using (new TestPhone())
            {
                MemoryStream wav = new MemoryStream();
                Completed(s => s.PlaybackThis("buenos días", "es"), true).Result.CopyTo(wav);
                Assert.Equal("RIFF", Encoding.ASCII.GetString(wav.ToArray(), 0, 4));
                Assert.Equal("WAVE", Encoding.ASCII.GetString(wav.ToArray(), 8, 4));
                // The RIFF size field counts every byte after the first 8, which are the "RIFF"
                // tag and the field itself.
                Assert.Equal(wav.Length - 8, System.BitConverter.ToInt32(wav.ToArray(), 4));
            }
        }

        [Fact]
        public void OfflineFetchWarnsOnceAndRetriesUntilTheServiceIsUp()
        {
            using (TestPhone phone = new TestPhone())
            {
                // Nothing listens on this fresh port, so every request through the proxy fails
                // until the service is started on it below.
                int port = TestPhone.FreePort();
                TestPhone.UseProxy(port);
                // Fetch blocks, so it runs on the pool while the test answers the warning box.
                Task<List<MyCultureInfo>> fetch = Task.Run(() => Fetch(new TranslationService()));
                phone.WaitFor(AppResources.MsgBox_CANTCONN_text);
                Assert.Equal("Check the network connection, and try again.", AppResources.MsgBox_CANTCONN_text);
                Emulator.Answer(1);
                // Leaves time for fetch retries to fail while offline, before the service appears.
                Thread.Sleep(4500);
                WebApplication service = Translator.Program.Start(port);
                Assert.Equal(3, fetch.Result.Count);
                // Failed retries after the first do not print the warning again.
                Assert.Equal(1, phone.Count(AppResources.MsgBox_CANTCONN_text));
                service.StopAsync().Wait();
            }
        }

        [Fact]
        public void NetworkBackDuringTheWarningKeepsTheSpokenLanguages()
        {
            using (TestPhone phone = new TestPhone())
            {
                int port = TestPhone.FreePort();
                TestPhone.UseProxy(port);
                TranslationService service = new TranslationService();
                Task<List<MyCultureInfo>> fetch = Task.Run(() => Fetch(service));
                phone.WaitFor(AppResources.MsgBox_CANTCONN_text);
                WebApplication translator = Translator.Program.Start(port);
                // Reports the network as back while the warning box is still open.
                MyNetwork.DebuggerChangeStatus(true);
                Thread.Sleep(2000);
                Emulator.Answer(1);
                Assert.All(fetch.Result, l => Assert.True(l.CanListen));
                Thread.Sleep(3000);
                // Three seconds later the service's own list still has every language marked as
                // spoken.
                Assert.All(service.CultureInfos, l => Assert.True(l.CanListen));
                translator.StopAsync().Wait();
            }
        }
    }
}
