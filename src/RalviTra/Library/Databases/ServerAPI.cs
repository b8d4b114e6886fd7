/*
 * Client for the episode licensing server. Each method builds an argument dictionary and passes it
 * to Server.GetRequest, which adds a "secret" argument when signing is on and encodes everything
 * into the URL. Callers poll or yield the returned ServerRequest, and the callback receives the
 * parsed Json envelope.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

using UnityEngine;

using RalviTra.Library.Net;
using RalviTra.IxneRia;
using RalviTra.IxneRia.UI;

namespace RalviTra.Library.Databases
{
  public sealed class ServerAPI : Server
  {
    #region Constructors

    /// <summary>
    /// Each constructor turns on signing only when asked; otherwise SignatureCalculation stays null
    /// and no secret is added.
    /// </summary>
    public ServerAPI(string hostName, bool useSignature)
      : base(hostName)
    {
      if (useSignature)
      {
        SignatureCalculation = CalculateSignature;
      }
    }

    public ServerAPI(Protocol protocol, string hostName, bool useSignature)
      : base(protocol, hostName)
    {
      if (useSignature)
      {
        SignatureCalculation = CalculateSignature;
      }
    }

    public ServerAPI(Protocol protocol, string hostName, GetArgsEncoding getArgsEncoding, bool useSignature)
      : base(protocol, hostName, getArgsEncoding)
    {
      if (useSignature)
      {
        SignatureCalculation = CalculateSignature;
      }
    }

    #endregion Constructors

    #region Static methods

    /// <summary>
    /// Builds the secret as the MD5 hex of a fixed string joined to the MD5 hex of the device key,
    /// then hashes that text with SHA-1. The 20 SHA-1 bytes become 40 lowercase hex characters.
    /// </summary>
    private static string CalculateSignature(IEnumerable<KeyValuePair<string, string>> args)
    {
      var token = CreateMd5Hash("ixneria") + CreateMd5Hash(UniqueIdentifier.UniqueKey());

      using (SHA1Managed sha1 = new SHA1Managed())
      {
        var hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(token));
        var sb = new StringBuilder(hash.Length * 2);

        foreach (byte b in hash)
        {
          sb.Append(b.ToString("x2"));
        }

        return sb.ToString();
      }
    }

    #endregion Static methods

    #region Methods

    public ServerRequest<Json<List<JsonEpisodeSave>>> EpisodeList(Action<Json<List<JsonEpisodeSave>>> callback = null)
    {
      var args = new Dictionary<string, string>();
			// Keeps the dictionary non-empty, which GetRequest requires before it adds the
			// signature.
			args.Add("format", "json");

      // The path already contains '?', so query encoding joins the arguments with '&'. For
      // example, host/?method=Profiles.episodeList&format=json&secret=...
      return GetRequest<Json<List<JsonEpisodeSave>>>("?method=Profiles.episodeList", args, callback);
    }

    public ServerRequest<Json<JsonCheckKey>> CheckKey(Episode episode, Action<Json<JsonCheckKey>> callback = null)
    {
      var args = new Dictionary<string, string>();
			args.Add("format", "json");
			args.Add("uid", EpisodeManager.Instance.GetDeviceId(episode.Key));
			args.Add("id", episode.Id);
			args.Add("key", episode.Key);

      return GetRequest<Json<JsonCheckKey>>("?method=Profiles.checkKey", args, callback);
    }

    public ServerRequest<Json<JsonActivateKey>> ActivateKey(string key, Action<Json<JsonActivateKey>> callback = null)
    {
      var args = new Dictionary<string, string>();
			args.Add("format", "json");
			// Uses SystemInfo.deviceUniqueIdentifier, the same value the signature is built from.
			args.Add("hardware_id", UniqueIdentifier.UniqueKey());
			args.Add("key", key);

      return GetRequest<Json<JsonActivateKey>>("?method=Profiles.activateKey", args, callback);
    }

    public ServerRequest<Json<JsonDeactivate>> DeactivateDevice(Action<Json<JsonDeactivate>> callback = null)
    {
      var args = new Dictionary<string, string>();
			args.Add("format", "json");
			args.Add("hardware_id", UniqueIdentifier.UniqueKey());

      return GetRequest<Json<JsonDeactivate>>("?method=Profiles.deactivateDevice", args, callback);
    }

    public ServerRequest<Json<JsonRequestLicenses>> RequestLicenses(Action<Json<JsonRequestLicenses>> callback = null)
    {
      var args = new Dictionary<string, string>();
			args.Add("format", "json");
			args.Add("hardware_id", UniqueIdentifier.UniqueKey());

      return GetRequest<Json<JsonRequestLicenses>>("?method=Profiles.requestLicenses", args, callback);
    }

    /// <summary>
    /// The relative path has no '?', so the encoded arguments start with '?'. Because format is not
    /// added, the dictionary is non-empty only through the name and email fields.
    /// </summary>
    public ServerRequest<string> SaveFreeUser(JsonRegister data)
    {
      var args = new Dictionary<string, string>();
      args.Add("firstname", data.firstname);
      args.Add("lastname", data.lastname);
      args.Add("email", data.email);
      if (!string.IsNullOrEmpty(data.school))
      {
        args.Add("school", data.school);
      }
      if (data.optin)
      {
        args.Add("optin", "1");
      }

      return GetRequest<string>("AddFreeUser.php", args);
    }

    #endregion Methods
  }
}
