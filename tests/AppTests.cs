/*
 * Drives the App through its lifetime with TestPhone, reading only what the emulated screen prints
 * and what isolated storage holds. Launch must fetch the three languages into both lists. Closing
 * with back must write the settings, which a second TestPhone opened on the same storage folder
 * reads back. Start then resume must build a new Application that still holds the user's choices,
 * and an exception thrown on the UI dispatcher must show an apology box and then close the app.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Windows;
using Microsoft.Phone.Shell;
using Xunit;

namespace VelnoNo.Tests
{
    /// <summary>
    /// The App's lifetime on the phone: launching, closing, tombstoning and a crash.
    /// </summary>
    public class AppTests
    {
        [Fact]
        public void LaunchFetchesTheLanguagesIntoBothLists()
        {
            using (TestPhone phone = new TestPhone())
            {
                string shown = phone.Launch();
                Assert.Equal(3, ((ICollection)PhoneApplicationService.Current.State["languages"]).Count);
                // In a list, "* " before a name marks a language that can be spoken and "  > "
                // marks the selected row, so no row is selected right after launch.
                Assert.Contains("FromList:\n    0: * English (English)\n    1: * Spanish (español)\n    2: * French (français)", shown);
                Assert.Contains("ToList:\n    0: * English (English)", shown);
                // This placeholder shows while the box is empty.
                Assert.Contains("FromTextBox: tap to type in", shown);
            }
        }

        [Fact]
        public void ClosingKeepsTheStateForTheNextLaunch()
        {
            string storage;
            using (TestPhone phone = new TestPhone())
            {
                // Kept so that the second TestPhone below opens the same folder and sees what this
                // run saved.
                storage = phone.Storage;
                phone.Launch();
                phone.Translate(0, 2, "good morning", "bonjour");
                phone.Do("tap save");
                phone.Do("select MainPivot 1");
                // Back closes the app, and the settings are checked only after it.
                phone.Do("back");
                foreach (string key in new[] { "MySavedItems", "FromIndex", "ToIndex", "FromTextBox.Text", "PivotIndex", "languages_2", "Version" })
                {
                    Assert.True(IsolatedStorageSettings.ApplicationSettings.Contains(key), key);
                }
            }

            using (TestPhone phone = new TestPhone(storage))
            {
                // Emulator.Launch is called directly rather than TestPhone.Launch, whose wait text
                // is a language-list row, because the app reopens on the saved History pivot.
                phone.Emulator.Launch(null);
                string shown = phone.Do("show");
                Assert.Contains("MainPivot: Current [History]", shown);
                Assert.Contains("0: * | English: good morning | français: bonjour", shown);
                phone.Do("select MainPivot 0");
                shown = phone.Do("show");
                Assert.Contains("FromTextBox: good morning", shown);
                // Both saved selections come back: English (0) in FromList and French (2) in
                // ToList.
                Assert.Contains("  > 0: * English (English)", shown);
                Assert.Contains("  > 2: * French (français)", shown);
            }

            // Settings from a build that wrote no Version: the cached list is dropped and fetched anew.
            using (TestPhone phone = new TestPhone())
            {
                IsolatedStorageSettings.ApplicationSettings["languages_2"] = new List<MyCultureInfo> { new MyCultureInfo("de") };
                IsolatedStorageSettings.ApplicationSettings.Save();
                Assert.DoesNotContain("German", phone.Launch());
            }
        }

        [Fact]
        public void TombstonedAppComesBackWithItsState()
        {
            using (TestPhone phone = new TestPhone())
            {
                phone.Launch();
                phone.Do("select FromList 1");
                phone.Do("type FromTextBox hola");
                Application before = Application.Current;
                phone.Do("start");
                phone.Do("resume");
                // A different Application instance shows that the app was rebuilt rather than kept
                // in memory.
                Assert.NotSame(before, Application.Current);
                string shown = phone.Do("show");
                Assert.Contains("FromTextBox: hola", shown);
                Assert.Contains("  > 1: * Spanish (español)", shown);
            }
        }

        [Fact]
        public void ExceptionOnTheUiThreadEndsTheApp()
        {
            using (TestPhone phone = new TestPhone())
            {
                phone.Launch();
                Application.Current.RootVisual.Dispatcher.BeginInvoke(() => { throw new InvalidOperationException("boom"); });
                phone.WaitFor("Something went terribly wrong. Apologies, please try again.");
                // Dismisses the apology box; the close message is awaited only after this.
                Emulator.Answer(1);
                phone.WaitFor("[app closed] unhandled InvalidOperationException: boom");
                Assert.Contains("the app is not running", phone.Do("show"));
            }
        }
    }
}
