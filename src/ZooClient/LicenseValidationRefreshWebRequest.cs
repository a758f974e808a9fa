using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
using ZooCommon;
using Rhino;
using Rhino.Runtime;
using Rhino.UI;
using Rhino.ApplicationSettings;
using Rhino.PersistentSettings;
using System.Threading.Tasks;

namespace ZooClient
{
  /// <summary>
  /// Asks the licensing service whether the current licence should be refreshed or revoked, caching
  /// the answer in application settings until its RefreshAgain time.
  /// </summary>
  class LicenseValidationRefreshWebRequest
  {
    /// <summary>
    /// Last answer seen; the revoke callback reads its title and message on the UI thread.
    /// </summary>
    private static LicenseRefreshActionResponse g_license_refresh_action_response;
    /// <summary>
    /// Kept so the document event handlers can re-run the check without being passed a licence.
    /// </summary>
    private static ZooLicense g_current_license;
    /// <summary>
    /// 0 until the document events are hooked, then 1; set with Interlocked so the handlers are
    /// attached at most once.
    /// </summary>
    private static int g_document_events_hooked;

    public static LicenseRefreshActionResponse GetRefreshStatus(LicenseRefreshBody body)
    {
      try
      {
        // Get a current utc time. Use ntp, it is the most robust.
        DateTime now = Time.NtpDateTimeNow();
        // MinValue means the NTP query gave no time, so the local UTC clock is used instead.
        if (now == DateTime.MinValue)
          now = DateTime.UtcNow;

        JsonSerializerSettings json_settings = new JsonSerializerSettings
        {
          MissingMemberHandling = MissingMemberHandling.Ignore,
          NullValueHandling = NullValueHandling.Ignore,
          DateFormatHandling = DateFormatHandling.IsoDateFormat,
        };

        // Check existing cached result
        string serialized_response = RhinoAppSettings.GetString("LicenseRefresh", string.Empty);
        // An empty setting means no earlier answer, so the service is asked.
        if (!string.IsNullOrEmpty(serialized_response))
        {
          // A cached answer is reused only while now is earlier than its RefreshAgain time; at or
          // after that time a new request is made.
          LicenseRefreshActionResponse cached_response = JsonConvert.DeserializeObject<LicenseRefreshActionResponse>(serialized_response, json_settings);
          // Check if it is time to refresh the license validation again
          if (DateTime.Compare(now, cached_response.RefreshAgain) < 0)
            return cached_response;
        }

        return GetHttpLicenseResponse(body);
      }
      catch (Exception)
      {
        // Any failure, including unreadable cached JSON, yields a default response rather than
        // null, so callers still get an object.
        return new LicenseRefreshActionResponse();
      }
    }

    /// <summary>
    /// Perform a POST request with Rhino specific data 
    /// </summary>
    /// <param name="body">Request body received from server.</param>
    /// <returns>A LicenseAction or null</returns>
    private static LicenseRefreshActionResponse GetHttpLicenseResponse(LicenseRefreshBody body)
    {
      try
      {
        JsonSerializerSettings json_settings = new JsonSerializerSettings
        {
          MissingMemberHandling = MissingMemberHandling.Ignore,
          NullValueHandling = NullValueHandling.Ignore,
          DateFormatHandling = DateFormatHandling.IsoDateFormat,
        };

        string json_body = JsonConvert.SerializeObject(body);
        // Failures here return null, and the caller treats null as "do nothing".
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create("https://api.teltera.com/license/validate/refresh");
        request.ContentType = "application/json";
        request.Accept = "application/json";
        request.Method = "POST";
        // Five second limit so a slow service cannot hold up the caller for long.
        request.Timeout = 5000;
        var cultureInfo = new CultureInfo(AppearanceSettings.LanguageIdentifier);
        // Asks the service to word its revoke title and message in the application's display
        // language.
        request.Headers["Accept-Language"] = cultureInfo.Name;

        using (StreamWriter writer = new StreamWriter(request.GetRequestStream()))
        {
          writer.Write(json_body);
        }
        var response = (HttpWebResponse)request.GetResponse();

        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
        {
          string responseText = reader.ReadToEnd();
          // The raw text is stored before parsing, so a body that fails to parse is still cached
          // and fails again on the next read.
          RhinoAppSettings.SetString("LicenseRefresh", responseText);
          return JsonConvert.DeserializeObject<LicenseRefreshActionResponse>(responseText, json_settings);
        }
      }
      catch
      {
        return null;
      }
    }

    
    public static LicenseRefreshBody GetRhinoValidationRefreshBody(ZooLicense currentLicense)
    {
      // With no licence the body is empty, and its empty ClientName stops the caller from sending
      // a request.
      if (currentLicense is null)
        return new LicenseRefreshBody();

      // Remembered for the document event handlers and for deleting the licence on revocation.
      g_current_license = currentLicense;

      return new LicenseRefreshBody()
      {
        ClientName = "Rhino",
        ClientVersion = RhinoApp.Version.ToString(),
        SerialNumber = currentLicense.SerialNo,
        DeviceName = HostUtils.DeviceName,
        Email = currentLicense.Data.RegisteredEmail,
        ValidationCode = currentLicense.Data.ValidationCode,
        DeviceId = HostUtils.DeviceId.ToString(),
        ProductId = RhinoBuildConstants.LICENSE_GUID_THIS_VERSION.ToString(),
        UserId = Analytics.UserId.ToString()
      };
    }

    /// <summary>
    /// Runs the check and acts on the answer: hooks document events on refresh, deletes the licence
    /// and alerts the user on revoke.
    /// </summary>
    public static void GetLicenseValidationRefresh(ZooLicense currentLicense)
    {
      // return if offline, or not allowed access to internet
      bool online = RhinoApp.IsInternetAccessAllowed;
      if (!online)
        return;

      // Get the license validation body from an already validated license
      LicenseRefreshBody body = GetRhinoValidationRefreshBody(currentLicense);

      // Only refresh if there is a client name
      if (!string.IsNullOrEmpty(body.ClientName))
        g_license_refresh_action_response = GetRefreshStatus(body);

      // Something is wrong with the response
      if (g_license_refresh_action_response is null)
        return;

      // Check if new document action is being taken
      if (g_license_refresh_action_response.Action == LicenseRefreshAction.refresh)
      {
        // It is not necessary to check these events frequently since they will almost always return the cached response
        if (Interlocked.Exchange(ref g_document_events_hooked, 1) == 0)
        {
          // Each new or opened document repeats the check on a worker thread; until RefreshAgain
          // passes this only reads the cache.
          RhinoDoc.BeginOpenDocument += (sender, args) => Task.Run(() => GetLicenseValidationRefresh(g_current_license));
          RhinoDoc.NewDocument += (sender, args) => Task.Run(() => GetLicenseValidationRefresh(g_current_license));
        }
      }

      // Revoke the license
      if (g_license_refresh_action_response.Action == LicenseRefreshAction.revoke)
      {
        // delete license, then quit Rhino if we can
        ClientManager.TheManager.DeleteLicense(g_current_license.Header.ProductId);
        // Dialogs and exit must run on the UI thread, while this method may be running on a worker
        // thread.
        RhinoApp.InvokeOnUiThread(new Action(LicenseCallback));
      }
    }

    /// <summary>
    /// Shows the revoke notice, then closes the application unless another licence can be loaded.
    /// </summary>
    private static void LicenseCallback()
    {
      Rhino.UI.Dialogs.ShowMessage(g_license_refresh_action_response.RevokeMessage, g_license_refresh_action_response.RevokeTitle, Rhino.UI.ShowMessageButton.OK, Rhino.UI.ShowMessageIcon.Information);
      bool ret = RhinoApp.RefreshRhinoLicense();
      if (!ret)
        RhinoApp.Exit(false);
    }
  }
}
