/*
 * Shows a message box through the phone Guide with one or two buttons and reports which one was
 * pressed. The shorter Show overloads fill in defaults and chain into the four-argument one: a
 * blank caption, the localized OK label, and no second button.
 */
using System;
using System.Windows;
using Microsoft.Xna.Framework.GamerServices;

namespace VelnoNo
{
    public static class MyMessageBox
    {
        public static void Show(string messageBoxText)
        {
            Show(messageBoxText, " ");
        }

        public static void Show(string messageBoxText, string caption)
        {
            Show(messageBoxText, caption, AppResources.MyMessageBox_button1_OK);
        }

        public static void Show(string messageBoxText, string caption, string button1)
        {
            Show(messageBoxText, caption, button1, null);
        }

        /// <summary>
        /// Blocks the caller until the box closes, because EndShowMessageBox is called directly on
        /// the result of BeginShowMessageBox.
        /// </summary>
        public static MyMessageBoxResult Show(string messageBoxText, string caption, string button1, string button2)
        {
            int? result = null;

            string[] buttons;
            
            //button2 is optional
            if (button2 == null)
            {
                buttons = new string[] {button1};
            }
            else
            {
                buttons = new string[] {button1, button2};
            }
                

            try
            {
                // Returns None at once rather than trying to open a second box while the Guide is
                // already showing one.
                if (Guide.IsVisible)
                {
                    return MyMessageBoxResult.None;
                }

                // The 0 is the index of the button focused by default, so the first button is
                // preselected.
                result = Guide.EndShowMessageBox(
                    Guide.BeginShowMessageBox(
                        caption,
                        messageBoxText,
                        buttons,
                        0,
                        MessageBoxIcon.None,
                        delegate(IAsyncResult asyncResult) { }, null
                        )
                    );
            }
            catch (GuideAlreadyVisibleException)
            {
                // Happens when the messagebox is shown twice ... doesn't pose a problem
                return MyMessageBoxResult.None;
            }
            catch (Exception)
            {
                // Mostly happens in the emulator (no Live messagebox)

                // Fallback by showing the regular messagebox
                MessageBox.Show(messageBoxText, caption, MessageBoxButton.OK);
                return MyMessageBoxResult.None;
            }
            
            // A null index means no button was chosen, so it maps to None, as do the fallback path
            // and any index above 1.
            if (!result.HasValue)
            {
                return MyMessageBoxResult.None;
            }

            if (result == 0 && result.HasValue)
            {
                return MyMessageBoxResult.Button1;
            }
            else if (result == 1 && result.HasValue)
            {
                return MyMessageBoxResult.Button2;
            }

            return MyMessageBoxResult.None;
        }

        

    }
}
