// Stand-in for the program's hidden string table, which is not in the source and is not to be had.
// It decodes nothing: LookupString(id) returns the placeholder "s.<id>", or the value that the
// program's config file (App.config, appSettings keyed by the id) gives for that id.
using System.Configuration;
using System.Globalization;

internal static class ResourceStrings
{
    public static string LookupString(int id)
    {
        string key = id.ToString(CultureInfo.InvariantCulture);
        return ConfigurationManager.AppSettings[key] ?? "s." + key;
    }
}
