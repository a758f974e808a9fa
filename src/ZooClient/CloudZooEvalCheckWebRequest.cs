/*
 * Answers an evaluation check for a lease by reusing a response stored in app settings until its
 * RefreshAgain time passes, and otherwise POSTing the body to a remote endpoint with a bearer
 * token. GetEvalCheck chooses between the cache and the network. GetHttpEvalCheckResponse sends
 * the request and overwrites the stored entry with the reply, tagged with its lease and sub. A
 * failure in either path yields null instead of an exception.
 */
using Newtonsoft.Json;
using Rhino.PersistentSettings;
using System;
using System.Globalization;
using System.IO;
using System.Net;
using ZooCommon;
using Rhino;
using Rhino.ApplicationSettings;

namespace ZooClient
{
  class CloudZooEvalCheckWebRequest
  {
    /// <summary>
    /// A single settings slot holds one cached response, and each successful request replaces it,
    /// whatever lease it belonged to.
    /// </summary>
    private const string SettingsKey = "CloudZooEvalCheck";

    private static JsonSerializerSettings JsonSettings()
    {
      return new JsonSerializerSettings
      {
        MissingMemberHandling = MissingMemberHandling.Ignore,
        NullValueHandling = NullValueHandling.Ignore,
        DateFormatHandling = DateFormatHandling.IsoDateFormat
      };
    }

    public static LicenseRefreshActionResponse GetEvalCheck(
      CloudZooEvalCheckBody body, string leaseId, string sub, string accessToken)
    {
      try
      {
        // Get a current utc time. Use ntp, it is the most robust.
        DateTime now = Time.NtpDateTimeNow();
        // MinValue is treated as a failed NTP lookup, so the local UTC clock is used instead.
        if (now == DateTime.MinValue)
          now = DateTime.UtcNow;

        // Check existing cached result
        string serializedResponse =
          RhinoAppSettings.GetString(SettingsKey, string.Empty);
        if (!string.IsNullOrEmpty(serializedResponse))
        {
          CachedEvalCheck cached =
            JsonConvert.DeserializeObject<CachedEvalCheck>(serializedResponse, JsonSettings());
          // A cache hit needs a matching lease and sub and a current time strictly before
          // RefreshAgain; for example, a time equal to RefreshAgain goes to the network.
          if (cached?.Response != null &&
              cached.LeaseId == leaseId &&
              cached.Sub == sub &&
              DateTime.Compare(now, cached.Response.RefreshAgain) < 0)
          {
            return cached.Response;
          }
        }

        // This line is reached on empty storage, a mismatch or an expired entry; a deserialization
        // error above ends in the catch and returns null without trying the network.
        return GetHttpEvalCheckResponse(body, leaseId, sub, accessToken);
      }
      catch (Exception)
      {
        return null;
      }
    }

    private static LicenseRefreshActionResponse GetHttpEvalCheckResponse(
      CloudZooEvalCheckBody body, string leaseId, string sub, string accessToken)
    {
      try
      {
        JsonSerializerSettings settings = JsonSettings();

        string jsonBody = JsonConvert.SerializeObject(body, settings);

        string url = "https://api.teltera.com/license/cloudzoo/eval-check";

        HttpWebRequest request =
          (HttpWebRequest)WebRequest.Create(url);
        request.ContentType = "application/json";
        request.Accept = "application/json";
        request.Method = "POST";
        // A request that runs past 5000 ms throws, and the catch below turns that into null.
        request.Timeout = 5000; // 5 seconds
        request.Headers["Authorization"] = "Bearer " + accessToken;
        var cultureInfo = new CultureInfo(AppearanceSettings.LanguageIdentifier);
        request.Headers["Accept-Language"] = cultureInfo.Name;

        using (var writer = new StreamWriter(request.GetRequestStream()))
        {
          writer.Write(jsonBody);
        }

        var response = (HttpWebResponse)request.GetResponse();
        using (var reader = new StreamReader(response.GetResponseStream()))
        {
          string responseText = reader.ReadToEnd();
          LicenseRefreshActionResponse parsed =
            JsonConvert.DeserializeObject<LicenseRefreshActionResponse>(responseText, settings);

          // Cache the full response plus the lease/sub identity it was
          // computed for. Identity is checked on read so a different
          // sign-in/lease doesn't reuse a stale Revoke from someone else.
          var cached = new CachedEvalCheck
          {
            LeaseId = leaseId,
            Sub = sub,
            Response = parsed
          };
          // This write happens only after parsing succeeds, so a reply that fails to parse leaves
          // the previous entry in place.
          RhinoAppSettings.SetString(
            SettingsKey, JsonConvert.SerializeObject(cached, settings));

          return parsed;
        }
      }
      catch
      {
        return null;
      }
    }

    private class CachedEvalCheck
    {
      public string LeaseId { get; set; }
      public string Sub { get; set; }
      public LicenseRefreshActionResponse Response { get; set; }
    }
  }
}
