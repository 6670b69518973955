using System;
using System.Windows;
using Microsoft.Phone.Tasks;

namespace VelnoNo
{
    /// <summary>
    /// Helper class for sharing text using email composer and SMS composer launchers
    /// </summary>
    public static class SharingTask
    {
        /// <summary>
        ///  Launches share activity
        /// </summary>
        /// <param name="text">The content to share</param>
        public static void ShareText(string text, ShareMode sm)
        {
            try
            {
#if MANGO
                switch (sm)
                {
                    case ShareMode.Email:
                        EmailComposeTask st = new EmailComposeTask();
                        st.Body = text;
                        st.Show();
                        return;
                    case ShareMode.Sms:
                        var st2 = new SmsComposeTask();
                        st2.Body = text;
                        st2.Show();
                        return;
                    case ShareMode.Social:
                        var st3 = new ShareStatusTask();
                        st3.Status = text;
                        st3.Show();
                        return;
                }
#endif
            }
            catch (InvalidOperationException)
            {
            }
        }

        public static void BrowseToUrl(string url)
        {
#if MANGO
            var task = new Microsoft.Phone.Tasks.WebBrowserTask();
            task.Uri = new Uri(url);
            try
            {
                task.Show();
            }
            catch (InvalidOperationException)
            {
             }
#endif
        }

        public static void RateThisApp()
        {

            try
            {
#if MANGO
                var marketplaceReviewTask = new MarketplaceReviewTask();
                marketplaceReviewTask.Show();
#endif
            }
            catch (Exception)
            {
            }
        }
    }
}
