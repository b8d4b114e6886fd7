using UnityEngine;

/// <summary>
/// Represents a unique identifier.
/// </summary>
public static class UniqueIdentifier
{
  public static string UniqueKey()
  {
    var result = SystemInfo.deviceUniqueIdentifier;

    return result;
  }
}
