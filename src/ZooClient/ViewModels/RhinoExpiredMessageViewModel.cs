/*
 * Backs the dialog shown when a license is expired or about to expire. Setting Mode picks a
 * localized caption. TitleText, DialogTitle, ExpiredDescription and ContinueButtonText query
 * Rhino's days until expiration on every read to choose their wording. The license and Zoo buttons
 * ask Rhino for a license and close only on success, the continue button always closes, and the
 * download and buy buttons open a web page without closing. The chosen option is exposed through
 * ExpiredOptionResult.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Forms;
using RhinoWindows.Forms;
using RhinoWindows.Input;
using RhinoWindows.ViewModels;

namespace ZooClient.ViewModels
{
  internal class RhinoExpiredMessageViewModel : ViewModelBase
  {
    public enum RuntimeMode : int
    {
      NormalMode = 0,
      BetaMode = 2,
      EvalLimitSavesMode = 3,
      EvalTimedMode = 4,
      InvalidMode = 100
    };
    /// <summary>
    /// Starts at InvalidMode, so the caption stays "License Expired" until a listed mode is
    /// assigned.
    /// </summary>
    private int m_mode = (int)RuntimeMode.InvalidMode;

    private string m_window_caption = "License Expired";

    /// <summary>
    /// Holds the enum's default value until Close records a choice.
    /// </summary>
    private ExpiredOption m_expired_option;

    public int Mode
    {
      get
      {
        return m_mode;
      }
      set
      {
        m_mode = value;
        // Any value not listed below, including InvalidMode, leaves the current caption unchanged.
        // The two evaluation modes share English text but use different localization ids.
        switch (m_mode)
        {
          case (int)RuntimeMode.NormalMode:
            WindowCaption = Rhino.UI.Localization.LocalizeString("Rhino License Expired", this, 192);
            break;
          case (int)RuntimeMode.BetaMode:
            WindowCaption = Rhino.UI.Localization.LocalizeString("Rhino Beta Expired", this, 189);
            break;
          case (int)RuntimeMode.EvalLimitSavesMode:
            WindowCaption = Rhino.UI.Localization.LocalizeString("Rhino Evaluation Expired", this, 190);
            break;
          case (int)RuntimeMode.EvalTimedMode:
            WindowCaption = Rhino.UI.Localization.LocalizeString("Rhino Evaluation Expired", this, 191);
            break;
        }
      }
    }

    public string WindowCaption
    {
      get { return m_window_caption; }
      set { SetProperty(value, ref m_window_caption); }
    }

    public ExpiredOption ExpiredOptionResult
    {
      get { return m_expired_option; }
    }

    /// <summary>
    /// With no Window attached, the choice is not recorded and nothing closes.
    /// </summary>
    private void Close(ExpiredOption reason)
    {
      Window window = Window;
      if (window == null)
      {
        return;
      }
      m_expired_option = reason;
      window.Close();
    }

    /// <summary>
    /// Opens a fixed web page through the shell and leaves the dialog open.
    /// </summary>
    public void DownloadButtonClicked()
    {
      Process.Start("http://forum.example/t/welcome-to-serengeti/9612");
    }

    public void BuyButtonClicked()
    {
      Process.Start("http://www.store.example/sales");
    }

    /// <summary>
    /// Wraps the WPF window as an IWin32Window so Rhino's license prompt can use it as its owner.
    /// </summary>
    private IWin32Window GetParentWindow()
    {
      IWin32Window parent = RhinoWindows.Forms.WindowsInterop.ObjectAsIWin32Window(Window);
      return parent;
    }

    public void LicenseButtonClicked()
    {
      IWin32Window parent = GetParentWindow();
      // The flag passed here is true, while ZooButtonClicked passes false. If the prompt returns
      // false, the dialog stays open.
      if (Rhino.RhinoApp.AskUserForRhinoLicense(true, parent))
      {
        Close(ExpiredOption.EnterLicense);
      }
    }

    public void ZooButtonClicked()
    {
      IWin32Window parent = GetParentWindow();
      if (Rhino.RhinoApp.AskUserForRhinoLicense(false, parent))
      {
        Close(ExpiredOption.UseZoo);
      }
    }

    public void ContinueButtonClicked()
    {
      Close(ExpiredOption.Continue);
    }

    /// <summary>
    /// With 0 days this returns "expired" and with 1 day "tomorrow". Otherwise an evaluation
    /// install with 5 days gives "Your evaluation license expires in 5 days", and other installs
    /// use the generic count.
    /// </summary>
    public string TitleText
    {
      get 
      {
        int days_until_expiration = Rhino.RhinoApp.DaysUntilExpiration;
        if (days_until_expiration == 0)
          return Rhino.UI.Localization.LocalizeString("Your license has expired", 193);
        if (days_until_expiration == 1)
          return Rhino.UI.Localization.LocalizeString("Your license expires tomorrow", 201);

        Rhino.ApplicationSettings.Installation installation = Rhino.RhinoApp.InstallationType;
        if (Rhino.RhinoApp.IsInstallationEvaluation(installation))
          return string.Format(Rhino.UI.Localization.LocalizeString("Your evaluation license expires in {0} days", 29), days_until_expiration);

        return string.Format(Rhino.UI.Localization.LocalizeString("Your license will expire in {0} days", 194), days_until_expiration);
      }
    }
    /// <summary>
    /// With 0 days this returns "Expired", with 1 to 13 days "Expiring Soon", and with 14 or more
    /// "Will Expire". Negative counts also fall under "Expiring Soon".
    /// </summary>
    public string DialogTitle
    {
      get 
      {
        int days_until_expiration = Rhino.RhinoApp.DaysUntilExpiration;
        if (days_until_expiration == 0)
          return Rhino.UI.Localization.LocalizeString("License Expired", 195);
        if (days_until_expiration < 14)
          return Rhino.UI.Localization.LocalizeString("License Expiring Soon", 196);
        return Rhino.UI.Localization.LocalizeString("License Will Expire", 97);
      }
    }

    /// <summary>
    /// Uses the same 0 and 1 special cases as TitleText. Any other count is formatted into the
    /// sentence, for example 7 gives "Rhino will stop saving in 7 days."
    /// </summary>
    public string ExpiredDescription
    {
      get 
      {
        int days_until_expiration = Rhino.RhinoApp.DaysUntilExpiration;
        if (days_until_expiration == 0)
          return Rhino.UI.Localization.LocalizeString("Rhino will not save without a valid license.", 197);
        if (days_until_expiration == 1)
          return Rhino.UI.Localization.LocalizeString("Tomorrow, Rhino will stop saving.", 202);
        return string.Format(Rhino.UI.Localization.LocalizeString("Rhino will stop saving in {0} days.", 198), days_until_expiration);
      }
    }

    /// <summary>
    /// Only a count of exactly 0 changes the label to running without saving.
    /// </summary>
    public string ContinueButtonText
    {
      get 
      {
        int days_until_expiration = Rhino.RhinoApp.DaysUntilExpiration;
        if (days_until_expiration == 0)
          return Rhino.UI.Localization.LocalizeString("Run Rhino without saving", 203);
        return Rhino.UI.Localization.LocalizeString("Run Rhino", 98);
      }
    }

  }
}
