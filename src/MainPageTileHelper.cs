/*
 * Keeps Start screen tiles in step with the latest translation. Every method carries
 * [Conditional("MANGO")], so calls to them are dropped at compile time unless that symbol is
 * defined. UpdatePrimaryTile writes the last language pair onto the back of the app's first active
 * tile. PinSecondaryTile encodes both language names and both texts into a MainPage query string
 * and pins a new tile that opens on it.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using Microsoft.Phone.Shell;

namespace VelnoNo
{
    public static class MainPageTileHelper
    {
        [Conditional("MANGO")]
        internal static void UpdatePrimaryTile(MyCultureInfo from, MyCultureInfo to, string sourceTrans, string destTrans)
        {
            ShellTile tile = ShellTile.ActiveTiles.First();
            if (tile != null && to != null)
            {
                string back;
                string title;
                // When the target is Hindi, the back of the tile shows the source language name
                // and text instead of the target's.
                if (MyCultureInfo.IsHindi(to.Name))
                {
                    title = from.NativeName;
                    back = sourceTrans;
                }
                else
                {
                    back = destTrans;
                    title = to.NativeName;
                }

                tile.Update(
                    new StandardTileData
                    {
                        BackContent = back,
                        BackTitle = title,
                    });
            }
        }

        [Conditional("MANGO")]
        internal static void PinSecondaryTile(MyCultureInfo from, MyCultureInfo to, string sourceTrans, string destTrans)
        {
            if (from == null || to == null)
            {
                return;
            }

            // A count of one means only the primary tile is pinned, so the pin info message
            // appears before the first secondary tile is added.
            if (ShellTile.ActiveTiles.Count() == 1)
            {
                MyMessageBox.Show(AppResources.MsgBox_PIN_INFO_text, AppResources.MsgBox_PIN_INFO_caption, AppResources.MsgBox_MORE_button1);
            }

            string fromS = "&f=" + from.Name;
            string toS = "&t=" + to.Name;
            string transS = "&s=" + HttpUtility.UrlEncode(sourceTrans);
            string destS = "&d=" + HttpUtility.UrlEncode(destTrans);
            string uriString = "/MainPage.xaml?" + fromS + toS + transS + destS;

            // clear any existing tiles that represent this one
            ShellTile existingTile = ShellTile.ActiveTiles
                .FirstOrDefault(x => x.NavigationUri.OriginalString == uriString);

            if (existingTile != null)
            {
                existingTile.Delete();
            }

            // Create the tile and pin it to Start. This will cause a navigation to start and a new instance of the application will
            // be created.                    
            if (destTrans.Length > 90)
            {
                // Only the back content is cut to its first 90 characters, so 120 characters
                // become 90. uriString was built above with the full text, so the tile's query
                // still carries all of it.
                destTrans = destTrans.Substring(0, 90);
            }

            Uri tileUri = new Uri(uriString, UriKind.Relative);
            StandardTileData data = new StandardTileData
            {
                Title = to.EnglishName,
                BackgroundImage = new Uri("/Background.png", UriKind.Relative),
                BackTitle = to.NativeName,
                BackContent = destTrans,
            };

            ShellTile.Create(tileUri, data);
        }
    }
}
