using System.Windows;
using System.Windows.Media;

namespace VelnoNo
{
    /// <summary>
    /// Used to display the information about a playback as history
    /// </summary>
    public class MySavedItem
    {
        public string DisplayTextFrom
        {
            get { return CultureFrom.NativeName + ": " + TextFrom; }
        }

        public string DisplayTextTo
        {
            get { return CultureTo.NativeName + ": " + TextTo; }
        }

        /// <summary>
        /// Marks saved items whose target language can be spoken aloud; the blank keeps the column
        /// width.
        /// </summary>
        public string DisplayPlay
        {
            // "star" or nothing
            get { return CultureTo.CanListen ? "*" : " "; }
        }

        public FontFamily DisplayToFontFamily
        {
            get { return CultureTo.DisplayFontFamily; }
        }

        public FontFamily DisplayFromFontFamily
        {
            get { return CultureFrom.DisplayFontFamily; }
        }

        public FlowDirection DisplayFromFlowDirection
        {
            // CultureFrom and CultureTo must be set before the display properties are read, or
            // these getters throw.
            get { return MyCultureInfo.IsRTL(this.CultureFrom.Name) ? FlowDirection.RightToLeft : FlowDirection.LeftToRight; }
        }

        public FlowDirection DisplayToFlowDirection
        {
            get { return MyCultureInfo.IsRTL(this.CultureTo.Name) ? FlowDirection.RightToLeft : FlowDirection.LeftToRight; }
        }

        public string TextFrom { get; set; }

        public string TextTo { get; set; }

        /// <summary>
        /// Data about TextTo that was retreived from the API
        /// </summary>
        public MyCultureInfo CultureTo { get; set; }

        /// <summary>
        /// Data about TextFrom that was retreived from the API
        /// </summary>
        public MyCultureInfo CultureFrom { get; set; }
    }
}
