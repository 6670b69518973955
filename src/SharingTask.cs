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
        public static void ShareText(string text, ShareMode shareMode)
        {
            try
            {
#if MANGO
                switch (shareMode)
                {
                    case ShareMode.Email:
                        EmailComposeTask emailComposeTask = new EmailComposeTask();
                        emailComposeTask.Body = text;
                        emailComposeTask.Show();
                        return;
                    case ShareMode.Sms:
                        var smsComposeTask = new SmsComposeTask();
                        smsComposeTask.Body = text;
                        smsComposeTask.Show();
                        return;
                    case ShareMode.Social:
                        var shareStatusTask = new ShareStatusTask();
                        shareStatusTask.Status = text;
                        shareStatusTask.Show();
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
