using UnityEngine;

/// <summary>
/// Represents a unique identifier.
/// </summary>
public static class UniqueIdentifier
{
  public static string UniqueKey()
  {
    // Unity's per-device identifier. Every hardware_id argument and the request signature depend
    // on it.
    return SystemInfo.deviceUniqueIdentifier;
  }
}
