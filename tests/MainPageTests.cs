/*
 * Runs each main-page job through TestPhone as typed user actions (select, type, tap, hold,
 * answer, tile) and checks the printed screen, message boxes and tiles. A translation needs a
 * reply from the Translator service, so results are awaited with ShowWhen or WaitFor rather than
 * read from the action's own output. The tests cover translating and the tile update, swap and
 * clear, speaking, the History pivot's item menu, pinning a translation and reopening it from its
 * tile, sharing, and the About page.
 */
using Xunit;

namespace VelnoNo.Tests
{
    /// <summary>
    /// The main page's jobs, driven as the phone's user drives them.
    /// </summary>
    public class MainPageTests
    {
        [Fact]
        public void TranslateShowsTheTranslationAndUpdatesTheTile()
        {
            using (TestPhone phone = new TestPhone())
            {
                phone.Launch();
                phone.Do("select FromList 0");
                phone.Do("select ToList 1");
                // With FromTextBox empty, translate prints nothing at all.
                Assert.Equal(string.Empty, phone.Do("tap translate"));

                phone.Do("type FromTextBox good morning");
                phone.Do("tap translate");
                // The first request is still out, so a second tap is answered with a box instead
                // of a new translation.
                Assert.Contains(AppResources.MsgBox_SINGLE_text, phone.Do("tap translate"));
                phone.Do("answer 1");
                Assert.Contains("ToTextBlock: buenos días", phone.ShowWhen("buenos días"));
                // The main tile's back shows the target language's native name and the
                // translation.
                phone.WaitFor("[tile updated] /MainPage.xaml \"VelnoNo\", back: español: buenos días");

                phone.Do("select FromList 1");
                // FromList now holds Spanish, the same as ToList, and the service refuses a
                // same-language pair, so the app shows its cannot-translate box.
                phone.Do("tap translate");
                phone.WaitFor(AppResources.MsgBox_TRANCANT_text);
            }
        }

        [Fact]
        public void SwapExchangesLanguagesAndTextsAndClearEmptiesThem()
        {
            using (TestPhone phone = new TestPhone())
            {
                phone.Launch();
                phone.Translate(0, 1, "good morning", "buenos días");
                phone.Do("tap swap");
                string shown = phone.Do("show");
                Assert.Contains("FromTextBox: buenos días\nToTextBlock: good morning", shown);
                // Swap moved FromList from 0 to 1 and ToList from 1 to 0, along with the texts.
                Assert.Contains("FromList:\n    0: * English (English)\n  > 1: * Spanish (español)", shown);
                Assert.Contains("ToList:\n  > 0: * English (English)", shown);

                phone.Do("tap clear");
                Assert.Contains("FromTextBox: tap to type in\nToTextBlock: \n", phone.Do("show"));
            }
        }

        [Fact]
        public void PlaySpeaksTheTranslationItCan()
        {
            using (TestPhone phone = new TestPhone())
            {
                phone.Launch();
                phone.Translate(0, 1, "good morning", "buenos días");
                phone.Do("tap play");
                phone.WaitFor("[sound] playing");
            }

            using (TestPhone phone = new TestPhone())
            {
                // The page URI names German as the target, which the fetched list lacks, so play
                // is refused.
                phone.Launch("/MainPage.xaml?&f=en&t=de&s=hello&d=hallo");
                Assert.Contains(AppResources.MsgBox_PLAYCANT_text, phone.Do("tap play"));
            }
        }

        [Fact]
        public void HistoryKeepsPlaysMovesAndDeletesTranslations()
        {
            using (TestPhone phone = new TestPhone())
            {
                phone.Launch();
                phone.Translate(0, 1, "good morning", "buenos días");
                phone.Do("tap save");
                phone.Translate(0, 2, "the house", "La maison");
                phone.Do("tap save");
                phone.Do("select MainPivot 1");
                // Newest first: the pair saved last sits at index 0.
                Assert.Contains("0: * | English: the house | français: La maison\n    1: * | English: good morning | español: buenos días", phone.Do("show"));

                // Selecting a History row plays its translation.
                phone.Do("select SavedList 1");
                phone.WaitFor("[sound] playing");
                Assert.Contains("[clipboard] buenos días", phone.Do("hold SavedList 1 Copy to clipboard"));

                phone.Do("hold SavedList 1 Move to Input");
                string shown = phone.Do("show");
                Assert.Contains("FromTextBox: good morning\nToTextBlock: buenos días", shown);
                // Move to Input also restores the row's languages, here Spanish in ToList.
                Assert.Contains("  > 1: * Spanish (español)", shown);

                phone.Do("select MainPivot 1");
                // Row 0 is the newer pair, "the house".
                phone.Do("hold SavedList 0 Delete");
                Assert.DoesNotContain("the house", phone.Do("show"));

                Assert.Contains("(1) Remove  (2) Cancel", phone.Do("hold SavedList 0 Delete All"));
                // Button 2 is Cancel, so the list stays; the next Delete All is answered with
                // Remove.
                phone.Do("answer 2");
                Assert.Contains("good morning", phone.Do("show"));
                phone.Do("hold SavedList 0 Delete All");
                phone.Do("answer 1");
                Assert.DoesNotContain("good morning", phone.Do("show"));
            }
        }

        [Fact]
        public void PinnedTranslationOpensFromItsTile()
        {
            using (TestPhone phone = new TestPhone())
            {
                phone.Launch();
                phone.Translate(0, 1, "good morning", "buenos días");
                phone.Do("tap save");
                Assert.Contains(AppResources.MsgBox_PIN_INFO_caption, phone.Do("hold SavedList 0 about pin"));
                phone.Do("answer 1");
                // The info box appears only once; the second hold goes on without it.
                Assert.DoesNotContain(AppResources.MsgBox_PIN_INFO_caption, phone.Do("hold SavedList 0 about pin"));
                string tiles = phone.Do("tiles");
                // The tile's URI carries the from and to codes and both texts, URL-encoded: spaces
                // become "+" and "í" becomes its UTF-8 bytes %C3%AD. Its title is the target
                // language's English name.
                Assert.Contains("2: /MainPage.xaml?&f=en&t=es&s=good+morning&d=buenos+d%C3%ADas \"Spanish\", back: español: buenos días", tiles);
                // The two holds together leave a single pinned tile.
                Assert.DoesNotContain("3:", tiles);

                phone.Do("select ToList 2");
                phone.Do("type FromTextBox something else");
                // The list and text changes above must be overwritten by the tile's own languages
                // and texts.
                phone.Do("tile 2");
                string shown = phone.ShowWhen("ToTextBlock: buenos días");
                Assert.Contains("FromTextBox: good morning", shown);
                Assert.Contains("  > 0: * English (English)", shown);
                Assert.Contains("  > 1: * Spanish (español)", shown);
            }
        }

        [Fact]
        public void ShareOpensTheTasksWithBothTexts()
        {
            using (TestPhone phone = new TestPhone())
            {
                phone.Launch();
                phone.Translate(0, 1, "good morning", "buenos días");
                // Email and SMS bodies label each text with its language's native name, one text
                // per line.
                Assert.Contains("[email] English: good morning\nespañol: buenos días", phone.Do("tap email"));
                Assert.Contains("[sms] English: good morning\nespañol: buenos días", phone.Do("tap sms"));
                phone.Do("tap save");
                Assert.Contains("[share] English: good morning\nespañol: buenos días", phone.Do("hold SavedList 0 more about language"));
            }
        }

        [Fact]
        public void AboutShowsTheVersionAndItsLinks()
        {
            using (TestPhone phone = new TestPhone())
            {
                phone.Launch();
                // The version line exists only on the About page.
                Assert.DoesNotContain("VersionText", phone.Do("show"));
                phone.Do("tap about");
                Assert.Contains("VersionText: Version 1.0", phone.Do("show"));
                Assert.Contains("[browser] http://www.microsofttranslator.com/", phone.Do("tap PoweredByButton"));
                Assert.Contains("[marketplace review]", phone.Do("tap RateButton"));
            }
        }
    }
}
