/*
 * Turns a Protocol into the URL scheme prefix that ServerRequest puts before the host. Unknown
 * values log a warning and fall back to plain http.
 */
namespace RalviTra.Library.Extensions
{
  public static class ProtocolExtensions
  {
    public static string ToUrlPrefixString(this RalviTra.Library.Net.Protocol self)
    {
      switch(self)
      {
        case RalviTra.Library.Net.Protocol.Http:
          return "http://";
        case RalviTra.Library.Net.Protocol.Https:
          return "https://";
        default:
          UnityEngine.Debug.LogWarning("Unknown protocol!");
          return "http://";
      }
    }
  }
}
