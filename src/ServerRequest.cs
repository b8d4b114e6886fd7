using System;
using System.Collections;
using System.Text;

using UnityEngine;

using RalviTra.Library.Extensions;

/// <summary>
/// Represents a request on a server.
/// </summary>
public class ServerRequest<T> : IEnumerator
{
  #region Fields

  /// <summary>
  /// Null when no URL was given or once the request has finished.
  /// </summary>
  private WWW _request;

  #endregion Fields

  #region Constructors

  /// <summary>
  /// Initializes a new instance of the <see cref="ServerRequest{T}"/> class.
  /// </summary>
  /// <param name="protocol">The protocol.</param>
  /// <param name="fullHostUrl">The full host URL.</param>
  /// <param name="postData">The post data.</param>
  /// <param name="callback">The callback method to invoke when the server sends back its response.</param>
  public ServerRequest(RalviTra.Library.Net.Protocol protocol, string fullHostUrl, WWWForm postData, Action<T> callback = null)
  {
    // With an empty URL no WWW is created, and the first IsDone completes at once with the default
    // Response.
    if (!string.IsNullOrEmpty(fullHostUrl))
    {
      var protocolString = protocol.ToUrlPrefixString();
      // Only spaces are encoded here.
      var hostString = fullHostUrl.Replace(" ", "%20");

      // WWW posts when form data is given and issues a GET otherwise.
      _request = (postData == null) ? new WWW(protocolString + hostString) : new WWW(protocolString + hostString, postData);
    }

    Callback = callback;
  }

  #endregion Constructors

  #region Properties

  /// <summary>
  /// Gets the current.
  /// </summary>
  /// <value>The current.</value>
  public object Current
  {
    get
    {
      return null;
    }
  }

  /// <summary>
  /// Moves to next.
  /// </summary>
  public bool MoveNext()
  {
    // Lets a coroutine yield on this request. It keeps running until IsDone returns true, which
    // also fires the callback.
    return !IsDone();
  }

  /// <summary>
  /// Gets the update's response when the request completed.
  /// </summary>
  /// <value>The response.</value>
  public T Response
  {
    get;
    protected set;
  }

  /// <summary>
  /// Gets the error message when something wrong happened.
  /// </summary>
  /// <value>The error.</value>
  public string Error
  {
    get;
    private set;
  }

  /// <summary>
  /// Gets or sets the callback.
  /// </summary>
  /// <value>The callback.</value>
  protected Action<T> Callback
  {
    get;
    set;
  }

  /// <summary>
  /// Gets or sets a value indicating whether this request is done.
  /// </summary>
  /// <value><c>true</c> if this instance is done; otherwise, <c>false</c>.</value>
  public virtual bool IsRequestDone
  {
    get
    {
      // A set Response or Error already means completion. Otherwise IsDone is polled, and that may
      // itself complete the request and fire the callback.
      if (Response != null)
      {
        return true;
      }

      if (!string.IsNullOrEmpty(Error))
      {
        return true;
      }

      return IsDone();
    }
  }

  #endregion Properties

  #region Methods

  /// <summary>
  /// Resets this enumerator.
  /// </summary>
  public void Reset()
  {

  }

  /// <summary>
  /// Determines whether the request is done.
  /// </summary>
  /// <returns><c>true</c> if this instance is done; otherwise, <c>false</c></returns>
  protected virtual bool IsDone()
  {
    // Reached when no WWW was ever created or after completion. Clearing Callback keeps it to a
    // single call.
    if (_request == null)
    {
      if (Callback != null)
      {
        Callback(Response);
        Callback = null;
      }

      return true;
    }

    if (!_request.isDone)
    {
      return false;
    }

    if (!string.IsNullOrEmpty(_request.error))
    {
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("Server request error " + _request.url);
      sb.AppendLine(_request.error);
      sb.AppendLine("Response Headers :");

      // Response headers are included in Error for diagnosis.
      foreach (var kvp in _request.responseHeaders)
      {
        sb.AppendLine(kvp.Key + " " + kvp.Value);
      }

      Error = sb.ToString();

      // Disposed and nulled before the callback, so any later poll returns through the null branch
      // above.
      _request.Dispose();
      _request = null;

      if (Callback != null)
      {
        // On error the callback still fires with the unparsed Response, so callers must check
        // Error.
        Callback(Response);
        Callback = null;
      }

      return true;
    }

    try
    {
      Response = JsonUtility.FromJson<T>(_request.text);
    }
    catch (Exception)
    {
      // A body that fails to parse leaves Response at default instead of throwing.
      Response = default(T);
    }

    if (Response == null)
    {
      Error = "Could not parse json response.";
    }

    _request.Dispose();
    _request = null;

    if (Callback != null)
    {
      Callback(Response);
      Callback = null;
    }
    return true;
  }

  #endregion Methods
}
