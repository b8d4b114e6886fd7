/*
 * Simulates a server request that completes two seconds of real time after it is built, with no
 * network traffic. The empty URL keeps the base constructor from opening a connection. Callers set
 * Response themselves, and IsDone hands it to the callback.
 */
using System;

using UnityEngine;

public class MockServerRequest<T> : ServerRequest<T>
{

  private float _start = 0.0f;
  
  #region Constructors

  public MockServerRequest(Action<T> callback = null)
    :
    base(RalviTra.Library.Net.Protocol.Http, string.Empty, null, callback)
  {
    _start = Time.realtimeSinceStartup;
  }

  #endregion Constructors

  #region Properties

  public new T Response
  {
    get
    {
      return base.Response;
    }
    set
    {
      base.Response = value;
    }
  }

  public override bool IsRequestDone
  {
    get
    {
      return (Time.realtimeSinceStartup - _start) >= 2f;
    }
  }

  #endregion Properties

  #region Methods

  protected override bool IsDone()
  {
    if(Time.realtimeSinceStartup - _start < 2f)
    {
      return false;
    }

    if(Callback != null)
    {
      Callback(Response);
      // Cleared so later polls still return true without calling back a second time.
      Callback = null;
    }
    return true;

  }

  #endregion Methods
}
