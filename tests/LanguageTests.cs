/*
 * Checks MyCultureInfo's list labels and its right-to-left test, and that MyMessageBox reports
 * which of two buttons was pressed and gives None for a second box while one is open.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace VelnoNo.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void LanguageNamesLabelTheLists()
        {
            MyCultureInfo french = new MyCultureInfo("fr");
            Assert.Equal("  French (français)", french.DisplayFull);
            Assert.Equal("français", french.DisplayShort);
            // Setting CanListen swaps the two leading spaces of DisplayFull for "* ".
            french.CanListen = true;
            Assert.Equal("* French (français)", french.DisplayFull);
            Assert.Equal(" Hindi (हिंदी)", new MyCultureInfo("hi").DisplayFull);
            Assert.Equal("  Esperanto (esperanto)", new MyCultureInfo("eo").DisplayFull);

            // An unknown code has no names, so both labels fall back to the code itself.
            MyCultureInfo unknown = new MyCultureInfo("xx");
            Assert.Equal("  xx", unknown.DisplayFull);
            Assert.Equal("xx", unknown.DisplayShort);

            Assert.True(MyCultureInfo.IsRTL("ar"));
            Assert.False(MyCultureInfo.IsRTL("fr"));
        }

        [Fact]
        public void MessageBoxReturnsThePressedButton()
        {
            foreach (int button in new[] { 1, 2 })
            {
                // Show returns only after a button is pressed, so it runs off the test thread
                // while the test waits for the box to open and then answers it.
                Task<MyMessageBoxResult> shown = Task.Run(() => MyMessageBox.Show(AppResources.MsgBox_DELETE_text, AppResources.MsgBox_DELETE_caption, AppResources.MsgBox_DELETE_button1, AppResources.MsgBox_DELETE_button2));
                SpinWait.SpinUntil(() => Guide.IsVisible, 5000);
                Assert.Equal(MyMessageBoxResult.None, MyMessageBox.Show("another", "box", "OK", "Cancel"));
                Emulator.Answer(button);
                Assert.Equal(button == 1 ? MyMessageBoxResult.Button1 : MyMessageBoxResult.Button2, shown.Result);
            }
        }
    }
}
