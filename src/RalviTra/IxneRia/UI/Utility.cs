/*
 * Encodes only spaces, as %20; every other character passes through unchanged.
 */
namespace RalviTra.IxneRia.UI
{
  public static class Utility
  {
    public static string UrlEncode(string url)
    {
      return url.Replace(" ", "%20");
    }
  }
}
