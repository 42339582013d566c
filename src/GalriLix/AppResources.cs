namespace GalriLix
{
    /// <summary>
    /// Messages of the photo viewer.
    /// </summary>
    internal static class AppResources
    {
        internal const string PhotoNotShown = "The photo could not be shown. Please try again.";
        internal const string Error = "Error";
        internal const string FileNotFoundPrefix = "The file ";
        internal const string FileNotFoundSuffix = " was not found.";
        internal const string FileNotFoundCaption = "File not found";
        internal const string TitlePrefix = "Photo: ";
    }

    /// <summary>
    /// Log formats of the photo viewer.
    /// </summary>
    internal static class AppCommands
    {
        internal const string PhotoNotLoaded = "The photo {0} could not be loaded and was not shown.";
        internal const string RotatingFile = "Showing {0} rotated by {1} degrees.";
    }
}
