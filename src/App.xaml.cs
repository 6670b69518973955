using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Threading;

namespace VelnoNo
{
    public partial class App : Application
    {
        static TranslationService _translationService;

        public static TranslationService TransSvc
        {
            get
            {
                // Created on first use and shared by every caller, so DoneFetching handlers added
                // here stay attached to the same instance.
                if (_translationService == null)
                {
                    _translationService = new TranslationService();
                }
                return _translationService;
            }
        }


        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }


        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Global handler for unhandled exceptions. 
            UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            InitializeComponent();

            // Phone-specific initialization
            InitializePhoneApplication();
        }

        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new HybridOrientationChangesFrame();

            HybridOrientationChangesFrame animatedFrame = RootFrame as HybridOrientationChangesFrame;
            if (animatedFrame != null)
            {
                animatedFrame.Duration = TimeSpan.FromSeconds(0.8);
            }

            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Ensure we don't initialize again
            phoneApplicationInitialized = true;
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }


        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Does not set e.Handled, so after the message the exception still ends the app.
            MyMessageBox.Show("Something went terribly wrong. Apologies, please try again.", "Oops", "that sucks!");

            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        #region App State Persistence Methods


        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            //loading saved state from isolatedstorage
            LoadAppState(true);
        }

        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // Ensure that application state is restored appropriately
            if (e.IsApplicationInstancePreserved)
            {
                // The process survived in memory, so the state dictionary is still intact and
                // reloading would overwrite current values.
                return;
            }

            //loading saved state from isolatedstorage
            LoadAppState(false);
        }

        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            //save state into isolatedstorage
            PersistAppState(false);

        }

        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            //save state into isolatedstorage
            PersistAppState(true);

        }

        /// <summary>
        /// Copies only keys present in the transient page state into isolated storage; a missing
        /// key leaves the stored value as it was rather than clearing it.
        /// </summary>
        public void PersistAppState(bool isClosing)
        {

            if (PhoneApplicationService.Current.State.ContainsKey("MySavedItems"))
            {
                IsolatedStorageSettings.ApplicationSettings["MySavedItems"] = PhoneApplicationService.Current.State["MySavedItems"];
            }

            if (PhoneApplicationService.Current.State.ContainsKey("PivotIndex"))
            {
                IsolatedStorageSettings.ApplicationSettings["PivotIndex"] = PhoneApplicationService.Current.State["PivotIndex"];
            }

            if (PhoneApplicationService.Current.State.ContainsKey("FromTextBox.Text"))
            {
                IsolatedStorageSettings.ApplicationSettings["FromTextBox.Text"] = PhoneApplicationService.Current.State["FromTextBox.Text"];
            }

            // The two indexes are saved only as a pair so a stored From index never pairs with a
            // To index from an older session.
            if (PhoneApplicationService.Current.State.ContainsKey("FromIndex") && PhoneApplicationService.Current.State.ContainsKey("ToIndex"))
            {
                IsolatedStorageSettings.ApplicationSettings["FromIndex"] = PhoneApplicationService.Current.State["FromIndex"];
                IsolatedStorageSettings.ApplicationSettings["ToIndex"] = PhoneApplicationService.Current.State["ToIndex"];
            }

            if (PhoneApplicationService.Current.State.ContainsKey("languages_2"))
            {
                IsolatedStorageSettings.ApplicationSettings["languages_2"] = PhoneApplicationService.Current.State["languages_2"];
            }

            // Writing Version on every save marks the stored data as current format for the check
            // at launch.
            IsolatedStorageSettings.ApplicationSettings["Version"] = StaticHelpers.GetAppVersion();

            IsolatedStorageSettings.ApplicationSettings.Save();


        }

        private void LoadAppState(bool isLaunching)
        {

            if (isLaunching)
            {
                if (IsolatedStorageSettings.ApplicationSettings.Contains("MySavedItems"))
                {
                    PhoneApplicationService.Current.State["MySavedItems"] = IsolatedStorageSettings.ApplicationSettings["MySavedItems"];
                }
                if (IsolatedStorageSettings.ApplicationSettings.Contains("PivotIndex"))
                {
                    PhoneApplicationService.Current.State["PivotIndex"] = IsolatedStorageSettings.ApplicationSettings["PivotIndex"];
                }
                if (IsolatedStorageSettings.ApplicationSettings.Contains("FromTextBox.Text"))
                {
                    PhoneApplicationService.Current.State["FromTextBox.Text"] = IsolatedStorageSettings.ApplicationSettings["FromTextBox.Text"];
                }
                
                
                if (IsolatedStorageSettings.ApplicationSettings.Contains("FromIndex"))
                {
                    PhoneApplicationService.Current.State["FromIndex"] = IsolatedStorageSettings.ApplicationSettings["FromIndex"];
                }

                if (IsolatedStorageSettings.ApplicationSettings.Contains("languages_2"))
                {
                    // The stored list is loaded under "languages" but kept on disk as
                    // "languages_2", so the list shown comes from the last fetch saved.
                    PhoneApplicationService.Current.State["languages"] = IsolatedStorageSettings.ApplicationSettings["languages_2"];
                }

                if (IsolatedStorageSettings.ApplicationSettings.Contains("ToIndex"))
                {
                    PhoneApplicationService.Current.State["ToIndex"] = IsolatedStorageSettings.ApplicationSettings["ToIndex"];
                }

                // Storage without Version came from a build that did not write it; both list keys
                // are dropped so a fresh list is fetched below.
                if (!IsolatedStorageSettings.ApplicationSettings.Contains("Version"))
                {
                    //old version found - so delete the old language list, so you update it with the new one.
                    PhoneApplicationService.Current.State.Remove("languages");
                    PhoneApplicationService.Current.State.Remove("languages_2");
                }
            }

            //doesn't seem to be anything there, so go get the languages
            if (!PhoneApplicationService.Current.State.ContainsKey("languages"))
            {
                // Runs when nothing is cached; the guard inside keeps a late or repeated
                // DoneFetching from replacing a list already set.
                TransSvc.DoneFetching += (s, e) =>
                {
                    if (!PhoneApplicationService.Current.State.ContainsKey("languages"))
                    {
                        PhoneApplicationService.Current.State["languages"] = e.Result;

                        PhoneApplicationService.Current.State["languages_2"] = e.Result;

                        // DoneFetching may arrive off the UI thread, so page binding is refreshed
                        // through the dispatcher; nothing happens if the frame isn't on MainPage.
                        RootFrame.Dispatcher.BeginInvoke(() =>
                        {
                            MainPage mainPage = RootFrame.Content as MainPage;
                            if (mainPage != null)
                            {
                                mainPage.SetDataContext();
                            }
                        });
                    }
                };
                TransSvc.FetchTranslationLanguages();
            }
            else if (isLaunching)
            //user may have used the app before and the stored list may be outdated, so fetch the most recent one
            {
                // Here the cached list stays on screen; only "languages_2" is filled, so a newer
                // list shows from the next launch, and an empty result is ignored.
                TransSvc.DoneFetching += (s, e) =>
                {
                    if (!PhoneApplicationService.Current.State.ContainsKey("languages_2") && e.Result.Count > 0)
                    {
                        PhoneApplicationService.Current.State["languages_2"] = e.Result;
                    }
                };
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    TransSvc.FetchTranslationLanguages();
                });
            }
        }

        #endregion
    }


}
