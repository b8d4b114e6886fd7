/*
 * Serializable shapes for the JSON the server returns and the data sent to it. ServerRequest
 * parses replies with JsonUtility, which matches JSON keys to these public field names exactly, so
 * a renamed field silently keeps its default. Replies come wrapped in Json<T>, with meta holding
 * the status block and data holding the payload.
 */
namespace RalviTra.IxneRia
{
  [System.Serializable]
  public class Json<T>
  {
    public JsonMeta meta;
    public T data;
  }

  [System.Serializable]
  public class JsonDeviceIds
  {
    public System.Collections.Generic.List<JsonDeviceId> Ids = new System.Collections.Generic.List<JsonDeviceId>();
  }

  [System.Serializable]
  public class JsonDeviceId
  {
    public string DeviceId = string.Empty;
    public string Key = string.Empty;
  }

  [System.Serializable]
  public class JsonMeta {
    public int status_code;
    public string status;
    public string version;
    public string endpoint;
  }

  [System.Serializable]
  public class JsonEpisodesSave
  {
    public System.Collections.Generic.List<JsonEpisodeSave> Episodes = new System.Collections.Generic.List<JsonEpisodeSave>();
  }

  [System.Serializable]
  public class JsonEpisodeSave
  {
    public string id = string.Empty;
    public string name = string.Empty;
    public string key = string.Empty;
    /// <summary>
    /// Keeps "Y" whenever the reply has no "released" key, because JsonUtility leaves missing
    /// fields at their initial values.
    /// </summary>
    public string released = "Y";
  }

  [System.Serializable]
  public class JsonCheckKey
  {
    public bool valid = false;
    public string id = string.Empty;
    public string key = string.Empty;
  }

  [System.Serializable]
  public class JsonActivateKey
  {
    public bool valid = false;
    public System.Collections.Generic.List<JsonEpisodeSave> episodes = new System.Collections.Generic.List<JsonEpisodeSave>();
    public string key = string.Empty;
    public string message = string.Empty;
    public string uid = string.Empty;
  }

  [System.Serializable]
  public class JsonRequestLicenses
  {
    public System.Collections.Generic.List<JsonLicense> licenses = new System.Collections.Generic.List<JsonLicense>();
  }

  [System.Serializable]
  public class JsonLicense
  {
    public string activation_key = string.Empty;
    public string uid = string.Empty;
    /// <summary>
    /// Keeps "Y" when the reply has no "active" key.
    /// </summary>
    public string active = "Y";
    public System.Collections.Generic.List<JsonEpisodeSave> appisodes = new System.Collections.Generic.List<JsonEpisodeSave>();
  }

  [System.Serializable]
  public class JsonDeactivate
  {
    public bool deactivated = true;
  }

  /// <summary>
  /// ServerAPI.SaveFreeUser sends these fields as separate query arguments, not as JSON. It leaves
  /// school out when it is empty and sends optin only as "1" when it is true.
  /// </summary>
  [System.Serializable]
  public class JsonRegister
  {
    public string firstname;
    public string lastname;
    public string email;
    public string school;
    public bool optin;
  }
}
