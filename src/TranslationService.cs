using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization;
using System.Threading;

namespace VelnoNo
{
    /// <summary>
    /// Service to communicate with the Microsoft Translator API
    /// </summary>
    public class TranslationService
    {
        /// <summary>
        /// Placeholders are filled by position: {0} app id, {1} URL-encoded text, {2} language
        /// code.
        /// </summary>
        private const string SPEAK_URI = "http://api.microsofttranslator.com/V2/Http.svc/Speak?appId={0}&text={1}&language={2}";
        /// <summary>
        /// The placeholders are out of order on purpose: TranslateThis passes text, target and
        /// source as {1}, {2} and {3}, so the argument order there must match this string.
        /// </summary>
        private const string TRANSLATE_URI = "http://api.microsofttranslator.com/V2/Http.svc/Translate?appId={0}&from={3}&to={2}&text={1}";
        private const string AVAILABLE_LANGS = "http://api.microsofttranslator.com/V2/Http.svc/GetLanguagesForTranslate?appId={0}";
        private const string AVAILABLE_SPEAK_LANGS = "http://api.microsofttranslator.com/V2/Http.svc/GetLanguagesForSpeak?appId={0}";

        /// <summary>
        /// App ID generated at http://www.bing.com/developers/appids.aspx
        /// </summary>
        private const string APP_ID = "YOUR_BING_APP_ID";

        /// <summary>
        /// Event is triggered when the FetchTranslationLanguages asynch call ends
        /// </summary>
        public event EventHandler<FetchedLanguagesEventArgs> DoneFetching;

        /// <summary>
        /// Event is triggered when done with Translate asynch call ends
        /// </summary>
        public event EventHandler<OpenReadCompletedEventArgs> DoneTranslating;

        /// <summary>
        /// Event is triggered when done with Play asynch call ends
        /// </summary>
        public event EventHandler<OpenReadCompletedEventArgs> DonePlayback;

        /// <summary>
        /// Reading this blocks the calling thread until a language list has been stored once; if
        /// the first fetch never succeeds, a reader waits forever, so avoid the first read on the
        /// UI thread.
        /// </summary>
        public List<MyCultureInfo> CultureInfos
        {
            get
            {
                if (this._cultureInfos == null)
                {
                    // The event is never reset, so after the first set later reads return at once,
                    // even if the value was later set to null.
                    this._cultureInfosSet.WaitOne();
                }

                return this._cultureInfos;
            }

            set
            {
                this._cultureInfos = value;
                // Signal only after the field is written, so a woken reader never sees the old
                // null.
                this._cultureInfosSet.Set();
            }
        }

        private WebClient wcListen;
        private WebClient wcTranslate;

        private Timer _retryTimer;

        private readonly object _retryLock = new object();

        private ManualResetEvent _cultureInfosSet = new ManualResetEvent(false);

        private List<MyCultureInfo> _cultureInfos = null;

        /// <summary>
        /// Takes a long time for the speak service, but we're willing to try a few times
        /// </summary>
        private int _spokenLanguagesTries;

        /// <summary>
        /// intialize the TranslationService
        /// </summary>
        public TranslationService()
        {
            // set up the source of events that determine availability of networking data connection
            MyNetwork.MonitorNetworkAvailability();
        }

        /// <summary>
        /// Request the supported translation+speech languages to this machine
        /// </summary>
        public void FetchTranslationLanguages()
        {
            // Both requests run at once; the spoken-language callback reads CultureInfos and so
            // blocks until this translation-language request has succeeded.
            this.GetTranslationLanguages(string.Empty);
            this.GetSpokenLanguages(string.Empty);
        }

        private void GetTranslationLanguages(string appendToUrl)
        {
            // appendToUrl is empty on the first call and carries a changing nocache value on
            // retries, so a cached failure is not returned again.
            var request = WebRequest.CreateHttp(string.Format(AVAILABLE_LANGS, APP_ID) + appendToUrl);
            request.BeginGetResponse((result) =>
            {
                bool success = false;
                try
                {
                    HttpWebRequest webReq = (HttpWebRequest)result.AsyncState;
                    WebResponse resp = webReq.EndGetResponse(result);
                    using (var s = resp.GetResponseStream())
                    {
                        DataContractSerializer dcs = new DataContractSerializer(typeof(List<string>));
                        List<string> langs = dcs.ReadObject(s) as List<string>;

                        lock (this._retryLock)
                        {
                            // Only the first list is kept: a later one would drop the CanListen
                            // flags already set on it.
                            if (this._cultureInfos == null)
                            {
                                this.CultureInfos = CreateMyCultureInfos(langs);
                            }
                        }
                        success = true;
                    }
                }
                catch (WebException)
                {

                    // treat as full fledged failure
                }
                catch (Exception)
                {

                    // treat as full fledged failure
                }

                // Retries from the timer and from the network event end on several threads; one at
                // a time, and none after a list is kept. The warning is shown inside, so a retry
                // waits for it.
                lock (this._retryLock)
                {
                    if (!success && this._cultureInfos == null)
                    {
                        // A null timer means this is the first failure: subscribe to the network event
                        // and warn the user only once, not on every retry.
                        if (_retryTimer == null)
                        {
                            // A retry that starts when the connection returns and one from the timer
                            // can both be in flight; each success unsubscribes the handler again.
                            MyNetwork.ConnectionEstablished += this.MyNetwork_ConnectionEstablished;
                            MyMessageBox.Show(AppResources.MsgBox_CANTCONN_text, AppResources.MsgBox_CANTCONN_caption, AppResources.MsgBox_CANTCONN_button1);
                        }
                        else
                        {
                            _retryTimer.Dispose();
                            _retryTimer = null;
                        }

                        // Retry once after 2 seconds; every further failure replaces this timer, so
                        // retries continue every 2 seconds until one succeeds.
                        this._retryTimer = new Timer((tmr) => { this.RetryLanguages(); }, null, 2000, Timeout.Infinite);
                    }
                    else
                    {
                        // Unsubscribing when the handler was never added does nothing, so this is
                        // harmless on a first-try success.
                        MyNetwork.ConnectionEstablished -= MyNetwork_ConnectionEstablished;
                        if (this._retryTimer != null)
                        {
                            this._retryTimer.Dispose();
                            this._retryTimer = null;
                        }
                    }
                }
            }, request);
        }

        /// <summary>
        /// Convert service Language object to app-specific MyCultureInfo objects
        /// </summary>
        /// <param name="langs"></param>
        /// <returns></returns>
        private static List<MyCultureInfo> CreateMyCultureInfos(List<string> langs)
        {
            // 38 only sets the starting capacity; the list grows to hold however many names the
            // service returns.
            List<MyCultureInfo> mcis = new List<MyCultureInfo>(38);
            foreach (string name in langs)
            {
                MyCultureInfo item = new MyCultureInfo(name);
                mcis.Add(item);
            }

            return mcis;
        }

        private void MyNetwork_ConnectionEstablished()
        {
            this.RetryLanguages();
        }

        private void RetryLanguages()
        {
            // TickCount changes between calls, which makes each retry URL different from the one
            // before.
            this.GetTranslationLanguages("&nocache=" + Environment.TickCount.ToString());
        }

        private void GetSpokenLanguages(string appendToUrl)
        {
            var request = WebRequest.CreateHttp(string.Format(AVAILABLE_SPEAK_LANGS, APP_ID) + appendToUrl);
            request.BeginGetResponse((result) =>
            {
                bool success = false;
                try
                {
                    HttpWebRequest webReq = (HttpWebRequest)result.AsyncState;
                    WebResponse resp = webReq.EndGetResponse(result);
                    List<string> langs = null;
                    using (var s = resp.GetResponseStream())
                    {
                        DataContractSerializer dcs = new DataContractSerializer(typeof(List<string>));
                        langs = dcs.ReadObject(s) as List<string>;
                    }

                    // This runs outside the using block, after the response stream is closed, and
                    // waits until translation languages are known.
                    this.UpdateLanguagesWithSpoken(langs);
                    success = true;
                }
                catch (WebException)
                {
                    // treat as full fledged failure. due to this api, we can ignore an error here.
                }
                catch (Exception)
                {
                    // treat as full fledged failure. due to this api, we can ignore an error here.
                }

                // use existing UI responses on failures here:

                if (!success && this.CultureInfos.Count > 0)
                {
                    // The count is never reset, so across the life of this service there are at
                    // most 3 attempts in total: the first plus two retries.
                    _spokenLanguagesTries++;
                    if (_spokenLanguagesTries < 3)
                    {
                        // do not bother handling setting the _timer here, trusting in the Speak API to be up usually
                        Thread.Sleep(1000);
                        GetSpokenLanguages("&nocache=" + Environment.TickCount.ToString());
                        return;
                    }                                        
                }

                // notify clients, even if only the translation languages are known
                {
                    // This fires after the speak list succeeds or after the last retry fails; in
                    // the second case no language has CanListen set.
                    if (this.DoneFetching != null)
                    {
                        this.DoneFetching(this, new FetchedLanguagesEventArgs(this.CultureInfos));
                    }
                }

            }, request);
        }

        /// <summary>
        /// O(n^2)
        /// </summary>
        /// <param name="langs"></param>
        private void UpdateLanguagesWithSpoken(List<string> langs)
        {
            // Each spoken name is searched linearly in the full list, so the cost is speak count
            // times translate count; every search starts from the front.
            List<MyCultureInfo> allLangs = this.CultureInfos;
            for (int i = 0; i < langs.Count; i++)
            {
                for (int q = 0; q < allLangs.Count; q++)
                {
                    // Compare case-insensitively so that a speak code matches the same translate
                    // code when only the letter case differs.
                    if (string.Compare(langs[i], allLangs[q].Name, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        allLangs[q].CanListen = true;
                        break;
                    }
                }
            }
        }

        public void CancelTranslation()
        {
            if (this.wcTranslate != null && this.wcTranslate.IsBusy)
            {
                try
                {
                    this.wcTranslate.CancelAsync();
                    // Dropping the reference makes the next CancelTranslation do nothing until
                    // TranslateThis creates a new client.
                    this.wcTranslate = null;
                }
                catch (Exception)
                {
                    // ignore internal exceptions thrown on cancel
                }
            }
        }

        public void CancelPlayback()
        {
            if (this.wcListen != null && this.wcListen.IsBusy)
            {
                try
                {
                    this.wcListen.CancelAsync();
                    this.wcListen = null;
                }
                catch (Exception)
                {
                    // ignore internal exceptions thrown on cancel
                }
            }
        }

        /// <summary>
        /// Every call replaces wcTranslate with a new client, so only the newest request can be
        /// cancelled through CancelTranslation.
        /// </summary>
        internal void TranslateThis(string fromText, string toLang, string fromLang)
        {
            wcTranslate = new WebClient();
            wcTranslate.OpenReadCompleted += (s, e) =>
                {
                    if (this.DoneTranslating != null)
                    {
                        try
                        {
                            // Handlers get the raw event args; use IsCancellation to tell a cancel
                            // apart from a real error.
                            this.DoneTranslating(this, e);
                        }
                        catch (Exception) // protect against exceptions thrown by the handlers
                        {                            
                        }
                    }
                };

            string rawUri = string.Format(TRANSLATE_URI, APP_ID, System.Net.HttpUtility.UrlEncode(fromText), toLang, fromLang);
            Uri uri = new Uri(rawUri);
            this.wcTranslate.OpenReadAsync(uri);
        }

        internal void PlaybackThis(string textToSpeak, string langToSpeak)
        {
            wcListen = new WebClient();
            wcListen.OpenReadCompleted += (s, e) =>
                {
                    if (this.DonePlayback != null)
                    {
                        this.DonePlayback(this, e);
                    }
                };

             
            // http://api.microsofttranslator.com/V2/Http.svc/Speak?appId={0}&text={1}&language={2}
            string rawUri = string.Format(SPEAK_URI, APP_ID, System.Net.HttpUtility.UrlEncode(textToSpeak), langToSpeak);
            Uri uri = new Uri(rawUri);
            this.wcListen.OpenReadAsync(uri);
        }

        internal static bool IsCancellation(System.Net.OpenReadCompletedEventArgs args)
        {
            // A cancel can arrive either as the Cancelled flag or as a WebException with status
            // RequestCanceled; both count here.
            return args.Cancelled || (args.Error != null && args.Error.GetType() == typeof(WebException) && ((WebException)args.Error).Status == WebExceptionStatus.RequestCanceled);
        }
    }
}
