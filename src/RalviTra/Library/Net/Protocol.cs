namespace RalviTra.Library.Net
{
    /// <summary>
    /// The protocol used to contact a server.
    /// </summary>
    public enum Protocol
    {
        /// <summary>
        /// UIRegisterView passes Https when it creates its ServerAPI.
        /// </summary>
        Http,
        Https
    }
}
