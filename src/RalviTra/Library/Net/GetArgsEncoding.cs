namespace RalviTra.Library.Net
{
    /// <summary>
    /// How get arguments are placed in a url.
    /// </summary>
    public enum GetArgsEncoding
    {
        /// <summary>
        /// UIRegisterView passes Query when it creates its ServerAPI.
        /// </summary>
        Query,
        Path
    }
}
