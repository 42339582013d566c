namespace GalriLix
{
    /// <summary>
    /// Log levels, from the least to the most verbose. CacheManager writes an entry when the
    /// configured level is at or above the entry's level, so None writes nothing.
    /// </summary>
    internal enum LogLevel
    {
        None,
        Critical,
        Error,
        Warning,
        Normal,
        Information,
        Unknown,
        Advise,
        Default = Normal,
        Info = Information,
        Debug = Advise,
        Diagnostic = Advise,
        Verbose = Advise
    }

    /// <summary>
    /// Keys of the settings file (SettingsStore) and of the two registry counters (AppRegistry).
    /// </summary>
    internal enum SettingKey
    {
        Title,
        Author,
        OutputFolder,
        InputFolder,
        Theme,
        Language,
        Width,
        Height,
        Columns,
        Rows,
        ShowHidden,
        AutoStart,
        Quality,
        MaxItems,
        FontName,
        FontSize,
        Username,
        Password,
        WindowPosition,
        WindowSize,
        LastOpened,
        RecentFiles,
        Enabled,
        PageIndex,
        PageOffset
    }

    /// <summary>
    /// Fields shown by the purchase and registration form.
    /// </summary>
    internal enum FormField
    {
        Title,
        Price,
        Message,
        Rate,
        Contact,
        Version,
        Status,
        GroupToken
    }

    internal enum ResultStatus
    {
        None,
        Success,
        Failed
    }

    /// <summary>
    /// Fields of a downloaded group album.
    /// </summary>
    internal enum ResultField
    {
        Thumbnail,
        Title,
        Description,
        Token
    }

    /// <summary>
    /// Values sent with an uploaded photo; PhotoService.UploadFields names their form fields.
    /// </summary>
    internal enum UploadPhotoArgument
    {
        Token,
        WidthPixels,
        HeightPixels,
        SizeBytes,
        Filename
    }

    public enum DBarFillStyle
    {
        Solid,
        Dashed
    }
}
