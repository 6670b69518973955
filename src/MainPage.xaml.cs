/*
 * Runs the main page: the application bar and the history list's context menus call handlers that
 * read the two language lists and the input box, send work to App.TransSvc and show what comes
 * back. A translate request waits in _pending until DoneTranslating fills in its text, and then
 * becomes _translation, the item that play, save, swap, e-mail and SMS act on. Only one request
 * may be outstanding at a time. The saved list, pivot index, input text and list selections go
 * into PhoneApplicationService State in OnNavigatedFrom and come back in OnNavigatedTo, which also
 * attach and detach the service handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Audio;

namespace VelnoNo
{
    /// <summary>
    /// The Current pivot translates, plays and shares the typed phrase; the History pivot keeps the
    /// saved translations.
    /// </summary>
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// The translation shown under the input, with both texts and languages; null when none is.
        /// </summary>
        private MySavedItem _translation;

        /// <summary>
        /// The translation asked of the service; its TextTo is set when the answer comes.
        /// </summary>
        private MySavedItem _pending;

        /// <summary>
        /// Newest first, because Save_Click inserts at index 0. OnNavigatedTo takes the list object
        /// that State holds, and OnNavigatedFrom stores this same object back.
        /// </summary>
        private List<MySavedItem> _savedItems;

        /// <summary>
        /// Builds the application bar in code. The four buttons are added in the order translate,
        /// play, save, swap, and the four menu items after them, each wired to its handler.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
            FromTextBox.TextPrompt = AppResources.FROM_TEXT_DEFAULT;
            VersionText.Text = AppResources.SettingsVersionText + " " + StaticHelpers.GetAppVersion();

            ApplicationBar = new ApplicationBar();
            AddToAppBar(ApplicationBar.Buttons, new ApplicationBarIconButton(), AppResources.AppBar_translate, Translate_Click);
            AddToAppBar(ApplicationBar.Buttons, new ApplicationBarIconButton(), AppResources.AppBar_play, Play_Click);
            AddToAppBar(ApplicationBar.Buttons, new ApplicationBarIconButton(), AppResources.AppBar_save, Save_Click);
            AddToAppBar(ApplicationBar.Buttons, new ApplicationBarIconButton(), AppResources.AppBar_swap, Swap_Click);
            AddToAppBar(ApplicationBar.MenuItems, new ApplicationBarMenuItem(), AppResources.AppBar_clear, Clear_Click);
            AddToAppBar(ApplicationBar.MenuItems, new ApplicationBarMenuItem(), AppResources.AppBar_email, Email_Click);
            AddToAppBar(ApplicationBar.MenuItems, new ApplicationBarMenuItem(), AppResources.AppBar_sms, Sms_Click);
            AddToAppBar(ApplicationBar.MenuItems, new ApplicationBarMenuItem(), AppResources.AppBar_about, About_Click);
        }

        /// <summary>
        /// Sets the text and click handler before adding the item, so it is complete when it
        /// reaches the bar; list is the bar's Buttons or MenuItems.
        /// </summary>
        private static void AddToAppBar(IList list, ApplicationBarMenuItem item, string text, EventHandler click)
        {
            item.Text = text;
            item.Click += click;
            list.Add(item);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Attached here and removed in OnNavigatedFrom. Without the removal, a page shown a
            // second time would hold two subscriptions and handle each answer twice.
            App.TransSvc.DoneTranslating += TransSvc_DoneTranslating;
            App.TransSvc.DonePlayback += TransSvc_DonePlayback;

            IDictionary<string, object> state = PhoneApplicationService.Current.State;
            // A key is read only if it is present, so a first launch starts with an empty history,
            // empty input and the pivot as the XAML sets it.
            _savedItems = state.ContainsKey("MySavedItems") ? (List<MySavedItem>)state["MySavedItems"] : new List<MySavedItem>();
            SavedList.ItemsSource = _savedItems;
            FromTextBox.MyText = state.ContainsKey("FromTextBox.Text") ? (string)state["FromTextBox.Text"] : string.Empty;
            if (state.ContainsKey("PivotIndex"))
            {
                MainPivot.SelectedIndex = (int)state["PivotIndex"];
            }
            // Runs after the input text is restored, so a pinned tile's query text replaces the
            // restored text.
            SetDataContext();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            App.TransSvc.DoneTranslating -= TransSvc_DoneTranslating;
            App.TransSvc.DonePlayback -= TransSvc_DonePlayback;

            IDictionary<string, object> state = PhoneApplicationService.Current.State;
            state["MySavedItems"] = _savedItems;
            state["PivotIndex"] = MainPivot.SelectedIndex;
            state["FromTextBox.Text"] = FromTextBox.MyText;
            // Until the language list is there, the selections kept from before stay.
            if (DataContext != null)
            {
                state["FromIndex"] = FromList.SelectedIndex;
                state["ToIndex"] = ToList.SelectedIndex;
            }
        }

        /// <summary>
        /// Shows the languages of State["languages"] in both lists, selected as the state keeps them
        /// or, when a pinned tile opened the page, as the tile's translation.
        /// </summary>
        public void SetDataContext()
        {
            IDictionary<string, object> state = PhoneApplicationService.Current.State;
            // Without the language list, DataContext stays null and neither list's selection is
            // touched.
            if (!state.ContainsKey("languages"))
            {
                return;
            }

            List<MyCultureInfo> languages = (List<MyCultureInfo>)state["languages"];
            DataContext = languages;
            IDictionary<string, string> query = NavigationContext.QueryString;
            // A query carrying f is read as a pinned tile's translation and is expected to carry
            // t, s and d too. A language name not in the list gets a new MyCultureInfo, for which
            // ShowItem's FindIndex later gives -1.
            if (query.ContainsKey("f"))
            {
                ShowItem(new MySavedItem
                {
                    CultureFrom = languages.FirstOrDefault(l => l.Name == query["f"]) ?? new MyCultureInfo(query["f"]),
                    CultureTo = languages.FirstOrDefault(l => l.Name == query["t"]) ?? new MyCultureInfo(query["t"]),
                    TextFrom = query["s"],
                    TextTo = query["d"],
                });
            }
            else if (state.ContainsKey("FromIndex") && state.ContainsKey("ToIndex"))
            {
                // Clamped to the last index in case the list is now shorter: a stored 12 with 10
                // languages selects 9. With an empty list the result is -1, which means no
                // selection.
                FromList.SelectedIndex = Math.Min((int)state["FromIndex"], languages.Count - 1);
                ToList.SelectedIndex = Math.Min((int)state["ToIndex"], languages.Count - 1);
            }
        }

        /// <summary>
        /// Puts a translation back on the Current pivot: its languages, its input and its result.
        /// </summary>
        private void ShowItem(MySavedItem item)
        {
            List<MyCultureInfo> languages = (List<MyCultureInfo>)DataContext;
            // FindIndex gives -1 for a language absent from the list, which leaves that list with
            // nothing selected.
            FromList.SelectedIndex = languages.FindIndex(l => l.Name == item.CultureFrom.Name);
            ToList.SelectedIndex = languages.FindIndex(l => l.Name == item.CultureTo.Name);
            FromTextBox.MyText = item.TextFrom;
            ShowTranslation(item);
            // Pivot 0 is the Current pivot.
            MainPivot.SelectedIndex = 0;
        }

        /// <summary>
        /// Makes item the translation that play, save, swap and share use, and shows its TextTo in
        /// the font and flow direction the item gives.
        /// </summary>
        private void ShowTranslation(MySavedItem item)
        {
            _translation = item;
            ToTextBlock.Text = item.TextTo;
            ToTextBlock.FontFamily = item.DisplayToFontFamily;
            ToTextBlock.FlowDirection = item.DisplayToFlowDirection;
        }

        private void FromTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            CurrentScroller.EnsureVisible(FromTextBox);
        }

        private void Translate_Click(object sender, EventArgs e)
        {
            MyCultureInfo from = FromList.SelectedItem as MyCultureInfo;
            MyCultureInfo to = ToList.SelectedItem as MyCultureInfo;
            // Empty input or a missing language selection does nothing and shows no message.
            if (FromTextBox.MyText.Length == 0 || from == null || to == null)
            {
                return;
            }

            // A second tap while an answer is still awaited only shows a message; the first
            // request keeps going.
            if (_pending != null)
            {
                MyMessageBox.Show(AppResources.MsgBox_SINGLE_text, AppResources.MsgBox_SINGLE_caption);
                return;
            }

            // The text and both languages are captured now, so changing the lists before the
            // answer comes doesn't change what the answer is labelled with.
            _pending = new MySavedItem { TextFrom = FromTextBox.MyText, CultureFrom = from, CultureTo = to };
            // The target language name is passed before the source language name.
            App.TransSvc.TranslateThis(_pending.TextFrom, to.Name, from.Name);
        }

        private void TransSvc_DoneTranslating(object sender, OpenReadCompletedEventArgs e)
        {
            // An answer that IsCancellation recognises is dropped without touching _pending.
            if (TranslationService.IsCancellation(e))
            {
                return;
            }

            // _pending is cleared before the outcome is checked, so a failed request also frees
            // the way for the next one.
            MySavedItem item = _pending;
            _pending = null;
            if (e.Error != null)
            {
                // The service answers 400 for a pair that it can't translate.
                HttpWebResponse response = e.Error is WebException ? ((WebException)e.Error).Response as HttpWebResponse : null;
                if (response != null && response.StatusCode == HttpStatusCode.BadRequest)
                {
                    MyMessageBox.Show(AppResources.MsgBox_TRANCANT_text, AppResources.MsgBox_TRANCANT_caption);
                }
                else
                {
                    MyMessageBox.Show(AppResources.MsgBox_TRANERROR_text, AppResources.MsgBox_TRANERROR_caption);
                }
                return;
            }

            // The body is a string in DataContractSerializer form; the using block disposes the
            // stream once it has been read.
            using (e.Result)
            {
                item.TextTo = (string)new DataContractSerializer(typeof(string)).ReadObject(e.Result);
            }
            ShowTranslation(item);
            // Each successful translation also goes onto the primary tile.
            MainPageTileHelper.UpdatePrimaryTile(item.CultureFrom, item.CultureTo, item.TextFrom, item.TextTo);
        }

        private void Play_Click(object sender, EventArgs e)
        {
            if (_translation != null)
            {
                Play(_translation);
            }
        }

        private void Play(MySavedItem item)
        {
            // A target language that CanListen rejects gets a message and no request.
            if (!item.CultureTo.CanListen)
            {
                MyMessageBox.Show(AppResources.MsgBox_PLAYCANT_text, AppResources.MsgBox_PLAYCANT_caption);
                return;
            }

            // Any earlier playback request is cancelled first. Its cancelled answer is then
            // ignored by TransSvc_DonePlayback.
            App.TransSvc.CancelPlayback();
            App.TransSvc.PlaybackThis(item.TextTo, item.CultureTo.Name);
        }

        private void TransSvc_DonePlayback(object sender, OpenReadCompletedEventArgs e)
        {
            if (TranslationService.IsCancellation(e))
            {
                return;
            }

            if (e.Error != null)
            {
                MyMessageBox.Show(AppResources.MsgBox_PLAYERROR_text, AppResources.MsgBox_PLAYERROR_caption);
                return;
            }

            // e.Result is handed to XNA's SoundEffect.FromStream and the sound is played once.
            SoundEffect.FromStream(e.Result).Play();
        }

        private void Save_Click(object sender, EventArgs e)
        {
            if (_translation != null)
            {
                // Inserted at the top with no duplicate check, so saving the same translation
                // twice lists it twice.
                _savedItems.Insert(0, _translation);
                RefreshSavedList();
            }
        }

        /// <summary>
        /// Going through null forces the list to rebuild: a plain List gives no change notice, and
        /// assigning the same object again would change nothing.
        /// </summary>
        private void RefreshSavedList()
        {
            SavedList.ItemsSource = null;
            SavedList.ItemsSource = _savedItems;
        }

        /// <summary>
        /// Exchanges the selected indexes. When a translation is shown, its result becomes the
        /// input and the reversed pair is shown without a service call, so the shown result is the
        /// old input text.
        /// </summary>
        private void Swap_Click(object sender, EventArgs e)
        {
            int fromIndex = FromList.SelectedIndex;
            FromList.SelectedIndex = ToList.SelectedIndex;
            ToList.SelectedIndex = fromIndex;
            if (_translation != null)
            {
                FromTextBox.MyText = _translation.TextTo;
                ShowTranslation(new MySavedItem { TextFrom = _translation.TextTo, TextTo = _translation.TextFrom, CultureFrom = _translation.CultureTo, CultureTo = _translation.CultureFrom });
            }
        }

        /// <summary>
        /// Cancels a running translation and forgets both _pending and _translation, so play, save,
        /// e-mail and SMS do nothing until the next translation. The language selections stay as
        /// they are.
        /// </summary>
        private void Clear_Click(object sender, EventArgs e)
        {
            App.TransSvc.CancelTranslation();
            _pending = null;
            _translation = null;
            FromTextBox.MyText = string.Empty;
            ToTextBlock.Text = string.Empty;
        }

        /// <summary>
        /// Source text on the first line and result on the second, both in their Display forms.
        /// </summary>
        private static string ShareText(MySavedItem item)
        {
            return item.DisplayTextFrom + "\n" + item.DisplayTextTo;
        }

        private void Email_Click(object sender, EventArgs e)
        {
            if (_translation != null)
            {
                SharingTask.ShareText(ShareText(_translation), ShareMode.Email);
            }
        }

        private void Sms_Click(object sender, EventArgs e)
        {
            if (_translation != null)
            {
                SharingTask.ShareText(ShareText(_translation), ShareMode.Sms);
            }
        }

        private void About_Click(object sender, EventArgs e)
        {
            AboutPanel.Visibility = AboutPanel.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }

        private void PoweredByButton_Click(object sender, RoutedEventArgs e)
        {
            SharingTask.BrowseToUrl("http://www.microsofttranslator.com/");
        }

        private void RateButton_Click(object sender, RoutedEventArgs e)
        {
            SharingTask.RateThisApp();
        }

        /// <summary>
        /// Tapping a saved translation plays it again.
        /// </summary>
        private void SavedList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            MySavedItem item = SavedList.SelectedItem as MySavedItem;
            if (item != null)
            {
                // Clearing the selection lets a second tap on the same row select it again and
                // replay it. Setting -1 raises this handler once more with SelectedItem null,
                // which the check above ignores.
                SavedList.SelectedIndex = -1;
                Play(item);
            }
        }

        /// <summary>
        /// The menu item's DataContext is the saved item of the row the menu was opened on; the
        /// cast fails for anything else.
        /// </summary>
        private static MySavedItem HeldItem(object menuItem)
        {
            return (MySavedItem)((FrameworkElement)menuItem).DataContext;
        }

        private void CopyMenu_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(HeldItem(sender).TextTo);
        }

        private void MoveMenu_Click(object sender, RoutedEventArgs e)
        {
            ShowItem(HeldItem(sender));
        }

        private void PinMenu_Click(object sender, RoutedEventArgs e)
        {
            MySavedItem item = HeldItem(sender);
            // A Hindi target only adds a notice; the tile is pinned either way.
            if (MyCultureInfo.IsHindi(item.CultureTo.Name))
            {
                MyMessageBox.Show(AppResources.MsgBox_PIN_HINDI_text, AppResources.MsgBox_PIN_HINDI_caption);
            }
            MainPageTileHelper.PinSecondaryTile(item.CultureFrom, item.CultureTo, item.TextFrom, item.TextTo);
        }

        private void PostMenu_Click(object sender, RoutedEventArgs e)
        {
            SharingTask.ShareText(ShareText(HeldItem(sender)), ShareMode.Social);
        }

        private void DeleteMenu_Click(object sender, RoutedEventArgs e)
        {
            // List.Remove takes out only the first entry equal to the held item.
            _savedItems.Remove(HeldItem(sender));
            RefreshSavedList();
        }

        private void DeleteAllMenu_Click(object sender, RoutedEventArgs e)
        {
            // Only Button1 clears the history; any other answer leaves it as it is.
            if (MyMessageBox.Show(AppResources.MsgBox_DELETE_text, AppResources.MsgBox_DELETE_caption, AppResources.MsgBox_DELETE_button1, AppResources.MsgBox_DELETE_button2) == MyMessageBoxResult.Button1)
            {
                _savedItems.Clear();
                RefreshSavedList();
            }
        }
    }
}
