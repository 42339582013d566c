namespace PritaVan
{
    /// <summary>
    /// Processing state of a photo; PhotoFile's table says which moves are allowed.
    /// </summary>
    internal enum ItemState
    {
        New,
        Queued,
        Sending,
        Idle,
        Completed,
        Pending
    }

    /// <summary>
    /// What an upload run reports, and why uploads were stopped.
    /// </summary>
    internal enum UploadSession
    {
        Started,
        Uploading,
        ItemUploaded,
        Failed,
        Cancelled,
        NotConnected,
        Done,
        Abort,
        Shutdown
    }

    /// <summary>
    /// Where a dragged tile goes relative to the tile under the pointer.
    /// </summary>
    internal enum DropPosition
    {
        None,
        Before,
        After
    }

    internal enum DUndoType
    {
        Add,
        Remove,
        Select
    }

    /// <summary>
    /// Fields of a saved album's index file (CacheStore).
    /// </summary>
    internal enum EntryField
    {
        IsValid,
        Flag,
        Count,
        Expires,
        Content,
        Created2,
        Name,
        Url,
        Author,
        Source,
        Location
    }

    internal enum FileKind
    {
        Log,
        AlbumIndex,
        HandOver
    }

    internal enum FolderKind
    {
        Settings,
        Cache,
        d,
        AlbumIndex,
        f,
        g,
        Download,
        Import
    }
}
