#region Usings

using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

using UnityEngine;

#endregion Usings

namespace RalviTra.Library.Net
{
  /// <summary>
  /// Represents a server and provides utility methods to create server requests.
  /// </summary>
  public class Server
  {
    #region Constructors

    public Server(string hostName)
      : this(Protocol.Http, hostName)
    {

    }

    public Server(Protocol protocol, string hostName)
      : this(protocol, hostName, GetArgsEncoding.Query)
    {

    }

    /// <summary>
    /// Kept only when the constructor receives a null or empty host name, because the setter
    /// refuses those.
    /// </summary>
    private string _hostName = "localhost";

    public Server(Protocol protocol, string hostName, GetArgsEncoding getArgsEncoding)
    {
      this.Protocol = protocol;
      this.HostName = hostName;
      this.GetArgsEncoding = getArgsEncoding;
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Gets or sets the host name.
    /// </summary>
    /// <value>The host name.</value>
    public string HostName
    {
      get
      {
        return _hostName;
      }
      set
      {
        // Refused values log a warning, and the previous host name is kept.
        if (string.IsNullOrEmpty(value))
        {
          Debug.LogWarning("Hostname refused. Can't use an empty hostname.");
          return;
        }

        // Outer slashes are trimmed so GetFullUrl can insert exactly one; "host/" becomes "host".
        _hostName = value.Trim('/');
      }
    }

    /// <summary>
    /// Gets or sets the protocol to use.
    /// </summary>
    /// <value>The protocol.</value>
    public Protocol Protocol
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the get argument encoding.
    /// </summary>
    /// <value>The get argument encoding.</value>
    public GetArgsEncoding GetArgsEncoding
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets a value indicating whether [escape URL].
    /// </summary>
    /// <value><c>true</c> if [escape URL]; otherwise, <c>false</c>.</value>
    public bool EscapeUrl
    {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the signature calculation.
    /// </summary>
    /// <value>The signature calculation.</value>
    public SignatureCalculationFunction SignatureCalculation { get; set; }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Creates a server request that uses the GET method to invoke the server.
    /// </summary>
    /// <returns>The request.</returns>
    /// <param name="relativePath">Relative path.</param>
    /// <param name="getArgs">Get arguments.</param>
    /// <param name="callback">Function to call when the request completed.</param>
    public ServerRequest<T> GetRequest<T>(string relativePath, ICollection<KeyValuePair<string, string>> getArgs, Action<T> callback = null)
    {
      // First add the signature. After all, the signature uses the original parameters as calculation base.
      if (SignatureCalculation != null && getArgs != null && getArgs.Count > 0)
      {
        // This mutates the caller's collection. Null or empty argument sets are sent unsigned.
        getArgs.Add(new KeyValuePair<string, string>("secret", SignatureCalculation(getArgs)));
      }

      string getArgsEncoded;
      switch (GetArgsEncoding)
      {
        case GetArgsEncoding.Query:
          // "?" starts the arguments unless the path already has one; in that case "&" continues
          // the query.
          getArgsEncoded = MergeToQueryString(getArgs, !relativePath.Contains("?"));
          break;
        case GetArgsEncoding.Path:
          // Path encoding drops the keys. For example, path "get" with {a=1,b=2} becomes
          // "get/1/2".
          getArgsEncoded = MergeToPathString(getArgs, !string.IsNullOrEmpty(relativePath));
          break;
        default:
          UnityEngine.Debug.LogWarning("Unknown args encoding!");
          getArgsEncoded = MergeToQueryString(getArgs, !relativePath.Contains("?"));
          break;
      }

      // Example: host "h", path "?method=X" and {format=json} give "h/?method=X&format=json".
      var fullHostUrl = GetFullUrl(relativePath) + getArgsEncoded;

      // No form data is passed, so WWW issues a GET.
      return new ServerRequest<T>(Protocol, fullHostUrl, null, callback);
    }

    /// <summary>
    /// Creates a server request that uses the POST method to invoke the server.
    /// </summary>
    /// <returns>The request.</returns>
    /// <param name="relativePath">Relative path.</param>
    /// <param name="postArgs">Post arguments.</param>
    /// <param name="callback">Function to call when the request completed.</param>
    public ServerRequest<T> PostRequest<T>(string relativePath, ICollection<KeyValuePair<string, string>> postArgs, Action<T> callback = null)
    {
      // Returns null with no arguments, unlike GetRequest, so no callback ever fires; callers must
      // check for null.
      if (postArgs == null || postArgs.Count == 0)
{
				return null;
			}

      // First add the signature. After all, the signature uses the original parameters as calculation base.
      if (SignatureCalculation != null)
      {
        // Unlike GetRequest, the signature is added to any non-empty argument set.
        postArgs.Add(new KeyValuePair<string, string>("secret", SignatureCalculation(postArgs)));
      }

      UnityEngine.WWWForm postData = GetWwwForm(postArgs);

      var fullHostUrl = GetFullUrl(relativePath);

      return new ServerRequest<T>(Protocol, fullHostUrl, postData, callback);
    }

    /// <summary>
    /// Creates a server request that uses the POST method to upload a file.
    /// </summary>
    /// <returns>The upload request.</returns>
    /// <param name="relativePath">Relative path.</param>
    /// <param name="postArgs">Post arguments.</param>
    /// <param name="fileUploadArguments">File upload arguments.</param>
    /// <param name="callback">Function to call when the request completed.</param>
    public ServerRequest<T> UploadRequest<T>(string relativePath, ICollection<KeyValuePair<string, string>> postArgs, FileUploadArguments fileUploadArguments, Action<T> callback = null)
    {
      // An upload works even without form fields; only the file part is added, and no signature is
      // added.
      UnityEngine.WWWForm postData = GetWwwForm(postArgs) ?? new UnityEngine.WWWForm();

      postData.AddBinaryData(fileUploadArguments.ArgumentName, fileUploadArguments.Contents, fileUploadArguments.ServerFileName, fileUploadArguments.MimeType);

      var fullHostUrl = GetFullUrl(relativePath);

      return new ServerRequest<T>(Protocol, fullHostUrl, postData, callback);
    }

    private static UnityEngine.WWWForm GetWwwForm(ICollection<KeyValuePair<string, string>> postArgs)
    {
      // Null tells callers there is no form, which selects GET in ServerRequest.
      if (postArgs == null || postArgs.Count == 0)
{
				return null;
			}

      UnityEngine.WWWForm postData = new UnityEngine.WWWForm();

      foreach (var postArg in postArgs)
      {
        postData.AddField(postArg.Key, postArg.Value);
      }

      return postData;
    }

    private string GetFullUrl(string relativePath)
    {
      if (string.IsNullOrEmpty(relativePath))
      {
        // An empty path is the only case that keeps a trailing slash.
        return HostName + "/";
      }

      var fullHostUrl = HostName;
			if (!relativePath.StartsWith("/"))
			{
				fullHostUrl += "/";
			}
			fullHostUrl += relativePath;

      // Trailing slashes are trimmed: host "h" with path "/a/" gives "h/a".
      return fullHostUrl.Trim('/');
    }

    private string MergeToQueryString(ICollection<KeyValuePair<string, string>> args, bool includeQuestionMark)
    {
      if (args == null || args.Count == 0)
      {
        return string.Empty;
      }

      var queryString = new StringBuilder();

      // Example: {a=1,b=2} gives "?a=1&b=2" once the trailing "&" is removed below.
      if (includeQuestionMark)
			{
				queryString.Append("?");
			}
			else
			{
				queryString.Append("&");
			}

      foreach (var getArg in args)
      {
        queryString.Append(EscapeUrl ? UnityEngine.WWW.EscapeURL(getArg.Key) : getArg.Key);
        queryString.Append("=");
        queryString.Append(EscapeUrl ? UnityEngine.WWW.EscapeURL(getArg.Value) : getArg.Value);
        queryString.Append("&");
      }

      queryString.Remove(queryString.Length - 1, 1);

      // Drops escaped line breaks written in lowercase; all other escapes are kept.
      queryString.Replace("%0d", string.Empty);
      queryString.Replace("%0a", string.Empty);

      return queryString.ToString();
    }

    private string MergeToPathString(ICollection<KeyValuePair<string, string>> args, bool includeInitialSlash)
    {
      if (args == null || args.Count == 0)
			{
				return string.Empty;
			}

      var pathString = new StringBuilder();

      if (includeInitialSlash)
			{
				pathString.Append("/");
			}

      foreach (var getArg in args)
      {
        pathString.Append(EscapeUrl ? UnityEngine.WWW.EscapeURL(getArg.Value) : getArg.Value);
        pathString.Append("/");
      }

      // Removes the slash after the last value.
      pathString.Remove(pathString.Length - 1, 1);

      pathString.Replace("%0d", string.Empty);
      pathString.Replace("%0a", string.Empty);

      return pathString.ToString();
    }

    /// <summary>
    /// Lowercase hex of the MD5 of the UTF-8 bytes, always 32 characters.
    /// </summary>
    public static string CreateMd5Hash(string input)
    {
      var md5Hasher = new MD5CryptoServiceProvider();
      var data = Encoding.UTF8.GetBytes(input);
      byte[] hash = md5Hasher.ComputeHash(data);

      var sb = new StringBuilder();
      for (int i = 0; i < hash.Length; i++)
      {
        sb.Append(hash[i].ToString("x2"));
      }

      return sb.ToString();
    }
    #endregion Methods

    #region Type definitions

    /// <summary>
    /// Represents a function that calculates the secret signature.
    /// </summary>
    public delegate string SignatureCalculationFunction(IEnumerable<KeyValuePair<string, string>> args);

    public struct FileUploadArguments
    {
      public string ArgumentName;
      public byte[] Contents;
      public string ServerFileName;
      public string MimeType;
    }

    #endregion Type definitions
  }
}
