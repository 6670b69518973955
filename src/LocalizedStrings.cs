namespace VelnoNo
{
    /// <summary>
    /// Application Resources effective interface to AppResources.cs
    /// </summary>    
    public class LocalizedStrings
    {
        public LocalizedStrings()
        {
        }

        /// <summary>
        /// One shared resource instance is handed to every LocalizedStrings binding source.
        /// </summary>
        private static AppResources localizedresources = new AppResources();

        public AppResources LocalizedResources { get { return localizedresources; } }
    }
}
