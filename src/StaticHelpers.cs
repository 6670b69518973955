/*
 * Scrolls a ScrollViewer so that an element sits at its top, and returns the app's major.minor
 * version, cached after the first call.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace VelnoNo
{
    public static class StaticHelpers
    {
        public static void EnsureVisible(this ScrollViewer scroller, UIElement uiElem)
        {
            scroller.UpdateLayout();
            double max = scroller.ExtentHeight - scroller.ViewportHeight;
            // TransformToVisual gives the viewer's origin in element coordinates, which is minus
            // the element's offset in view. With offset 100 and the element 40 below the top,
            // desired is 140.
            double desired = scroller.VerticalOffset - scroller.TransformToVisual(uiElem).Transform(new Point(0, 0)).Y;

            if (desired > max)
            {
                desired = max;
            }
            else if (desired < 0)
            {
                desired = 0;
            }

            scroller.ScrollToVerticalOffset(desired);
        }

        private static string _version = null;

        internal static string GetAppVersion()
        {
            if (_version == null)
            {
                string versionPart = Assembly.GetExecutingAssembly().FullName.Split('=')[1];                
                _version = string.Join(".", versionPart.Split(',')[0].Split('.'), 0, 2);
            }

            return _version;
        }
    }
}
