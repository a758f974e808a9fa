// Stand-in for the host application's API: only the members that Security calls. The host itself
// (a CAD system) is not rebuilt; these give the plain answers that let Security's code run.
using System.Collections.Generic;

namespace Rhino
{
  public static class RhinoApp
  {
    public static bool IsInternetAccessAllowed { get; set; } = true;

    /// <summary>Nobody is signed in to the host's account service.</summary>
    public static string LoggedInUserName { get; set; } = string.Empty;
  }
}

namespace Rhino.UI
{
  public static class Localization
  {
    /// <summary>Only English is shipped, so the English text is the localized one.</summary>
    public static string LocalizeString(string english, int contextId)
    {
      return english;
    }

    /// <summary>The form's own resources are English, so it is left as they made it.</summary>
    public static void LocalizeForm(System.Windows.Forms.Form form)
    {
    }
  }
}

namespace Rhino.PersistentSettings
{
  public static class RhinoAppSettings
  {
    static readonly Dictionary<string, string> m_values = new Dictionary<string, string>();

    public static string GetString(string key, string defaultValue)
    {
      return m_values.TryGetValue(key, out string value) ? value : defaultValue;
    }

    public static void SetString(string key, string value)
    {
      m_values[key] = value;
    }
  }
}

namespace Rhino.ApplicationSettings
{
  public static class AppearanceSettings
  {
    public static int LanguageIdentifier => 1033;
  }
}
