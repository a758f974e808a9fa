/*
 * Backs a dialog that tells the user a product's license is missing, expired or invalid, and lets
 * them choose what to do next. The host sets LicenseError, ProductTitle and Capabilities. Changing
 * either of the first two rebuilds the caption and message text; Capabilities drives the
 * Hide/Enable/Visibility properties the view binds to. Each of the five commands closes the
 * attached Window with a dialog result and stores the chosen option in DecisionResult, which the
 * caller reads once the window has closed.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using RhinoWindows.Converters;
using RhinoWindows.Forms;
using RhinoWindows.Input;
using RhinoWindows.ViewModels;

namespace ZooClient.ViewModels
{
  internal class CustomDecisionViewModel : ViewModelBase
  {
    private BitmapImage _bitmap = null;
    private string _windowCaption = string.Empty;
    private string _message = string.Empty;
    /// <summary>
    /// Starts as Cancel, so it keeps that value unless a button command runs CloseWindow while a
    /// Window is attached.
    /// </summary>
    private ClientManager.CustomDecisionResult _decisionResult = ClientManager.CustomDecisionResult.Cancel;
    /// <summary>
    /// Starts as LicenseNotFound, and the setter rebuilds text only on change. Assigning
    /// LicenseNotFound to a fresh instance therefore builds nothing; the caption and message appear
    /// once ProductTitle changes.
    /// </summary>
    private ClientLicenseError _licenseError = ClientLicenseError.LicenseNotFound;
    private string _productTitle = string.Empty;

    /// <summary>
    /// Purchase, specify and evaluate are on by default, so every button group starts visible.
    /// EvaluationIsExpired is off, so EvaluateIsEnabled starts true.
    /// </summary>
    public Rhino.PlugIns.LicenseCapabilities _capabilities = (Rhino.PlugIns.LicenseCapabilities)(Rhino.PlugIns.LicenseCapabilities.CanBePurchased | Rhino.PlugIns.LicenseCapabilities.CanBeSpecified | Rhino.PlugIns.LicenseCapabilities.CanBeEvaluated);

    public CustomDecisionViewModel()
    {
      // Converts the GDI+ bitmap of the system error icon into a WPF BitmapImage. The using block
      // disposes the GDI bitmap after conversion.
      var converter = new ImageConverter();
      using (var bitmap = System.Drawing.SystemIcons.Error.ToBitmap())
      {
        BitmapImage image = converter.Convert(bitmap, typeof(BitmapImage), null, System.Globalization.CultureInfo.CurrentCulture) as BitmapImage;
        Bitmap = image;
      }

      // No can-execute delegate is supplied for any of the five commands.
      UpgradeButtonCommand = new DelegateCommand(UpgradeButtonClicked, null);
      EnterLicenseButtonCommand = new DelegateCommand(EnterLicenseButtonClicked, null);
      ZoolLicenseButtonCommand = new DelegateCommand(ZooLicenseButtonClicked, null);
      EvaluateButtonCommand = new DelegateCommand(EvaluateButtonClicked, null);
      CloseButtonCommand = new DelegateCommand(CloseButtonClicked, null);
    }

    public ICommand UpgradeButtonCommand { get; private set; }
    public ICommand EnterLicenseButtonCommand { get; private set; }
    public ICommand ZoolLicenseButtonCommand { get; private set; }
    public ICommand EvaluateButtonCommand { get; private set; }
    public ICommand CloseButtonCommand { get; private set; }

    private void UpgradeButtonClicked()
    {
      CloseWindow(true, ClientManager.CustomDecisionResult.BuyLicense);
    }

    private void EnterLicenseButtonClicked()
    {
      CloseWindow(true, ClientManager.CustomDecisionResult.EnterLicense);
    }

    private void ZooLicenseButtonClicked()
    {
      CloseWindow(true, ClientManager.CustomDecisionResult.ZooLicense);
    }

    private void EvaluateButtonClicked()
    {
      CloseWindow(true, ClientManager.CustomDecisionResult.Evaluate);
    }

    private void CloseButtonClicked()
    {
      // Close is the only button that passes a false dialog result, and it records Cancel.
      CloseWindow(false, ClientManager.CustomDecisionResult.Cancel);
    }

    /// <summary>
    /// With no Window attached this does nothing, and DecisionResult keeps its old value.
    /// DecisionResult is assigned only after Close returns, so read it after closing has finished.
    /// </summary>
    private void CloseWindow(bool? dialogResult, ClientManager.CustomDecisionResult decisionResult)
    {
      if (Window == null)
      {
        return;
      }
      Window.DialogResult = dialogResult;
      Window.Close();
      DecisionResult = decisionResult;
    }

    /// <summary>
    /// Builds a caption and a three-part message from LicenseError and ProductTitle. For example,
    /// LicenseExpired with title "X" gives "X - License Has Expired" and "Your license of X has
    /// expired. X will not run without a valid license.", followed by a blank line and "What would
    /// you like to do?". Any error other than the three named cases uses the "License Is Invalid"
    /// wording.
    /// </summary>
    private void UpdateCaptionAndMessage()
    {
      WindowCaption = string.Empty;

      var messageBuilder = new StringBuilder();


      switch (LicenseError)
      {
        case ClientLicenseError.LicenseNotFound:
          WindowCaption = string.Format(Rhino.UI.Localization.LocalizeString("{0} - License Not Found", 168), ProductTitle);
          
          messageBuilder.AppendFormat(Rhino.UI.Localization.LocalizeString("A license for {0} was not found on your system.", 169), ProductTitle);
          break;

        case ClientLicenseError.LicenseExpired:
          WindowCaption = string.Format(Rhino.UI.Localization.LocalizeString("{0} - License Has Expired", 170), ProductTitle);
          
          messageBuilder.AppendFormat(Rhino.UI.Localization.LocalizeString("Your license of {0} has expired.", 171), ProductTitle);
          break;

        case ClientLicenseError.EvaluationExpired:
          WindowCaption = string.Format(Rhino.UI.Localization.LocalizeString("{0} - Evaluation Has Expired", 172), ProductTitle);
          
          messageBuilder.AppendFormat(Rhino.UI.Localization.LocalizeString("Your {0} evaluation has expired.", 173), ProductTitle);
          break;
        default:
          WindowCaption = string.Format(Rhino.UI.Localization.LocalizeString("{0} - License Is Invalid", 174), ProductTitle);

          messageBuilder.AppendFormat(Rhino.UI.Localization.LocalizeString("Your license of {0} is invalid.", 175), ProductTitle);
          break;
      }

      // The space separates the error-specific sentence from the shared sentence that follows it.
      messageBuilder.Append(" ");
      messageBuilder.AppendFormat(Rhino.UI.Localization.LocalizeString("{0} will not run without a valid license.", 176), ProductTitle);

      messageBuilder.Append(Environment.NewLine);
      messageBuilder.Append(Environment.NewLine);

      messageBuilder.Append(Rhino.UI.Localization.LocalizeString("What would you like to do?", 177));

      Message = messageBuilder.ToString();
    }

    public string WindowCaption
    {
      get { return _windowCaption; }
      set { SetProperty(value, ref _windowCaption); }
    }

    public string Message
    {
      get { return _message; }
      set { SetProperty(value, ref _message); }
    }

    public ClientManager.CustomDecisionResult DecisionResult
    {
      get { return _decisionResult; }
      set { SetProperty(value, ref _decisionResult); }
    }

    public Rhino.PlugIns.LicenseCapabilities Capabilities
    {
      get
      {
        return _capabilities;
      }

      set
      {
        // The change for BuyLicenseVisiblity is raised here by hand because that property has no
        // setter of its own.
        if (SetProperty(value, ref _capabilities))
        {
          // helper events to control ui visibility and is enabled 
          RaisePropertyChanged(() => this.BuyLicenseVisiblity);
        }
      }
    }

    /// <summary>
    /// Tests the CanBePurchased bit. If Capabilities holds only CanBeSpecified, the AND gives 0, so
    /// the buy button is hidden and disabled.
    /// </summary>
    public bool HideBuyLicenseButton { get { return (0 == ((int)Capabilities & (int)Rhino.PlugIns.LicenseCapabilities.CanBePurchased)); } }
    public bool EnableBuyLicenseButton { get { return (false == HideBuyLicenseButton); } }
    /// <summary>
    /// Returns the names of WPF Visibility values as strings. When bound to Visibility, "Hidden"
    /// keeps the button's layout space.
    /// </summary>
    public string BuyLicenseVisiblity
    {
      get
      {
        if (HideBuyLicenseButton) 
          return "Hidden"; 
        return "Visible";
      }
    }


    /// <summary>
    /// One flag, CanBeSpecified, governs both the enter-license and the Zoo buttons, so they always
    /// show or hide together.
    /// </summary>
    public bool HideEnterLicenseOrUseZooButtons { get { return (0 == ((int)Capabilities & (int)Rhino.PlugIns.LicenseCapabilities.CanBeSpecified)); } }
    public bool EnableEnterLicenseOrUseZooButtons { get { return (false == HideEnterLicenseOrUseZooButtons); } }
    public string EnterLicenseVisiblity
    {
      get
      {
        if (HideEnterLicenseOrUseZooButtons)
          return "Hidden";
        return "Visible";
      }
    }
    public string UseZooVisiblity
    {
      get
      {
        if (HideEnterLicenseOrUseZooButtons)
          return "Hidden";
        return "Visible";
      }
    }

    public bool HideEvaluateButton          
    { 
      get 
      { 
        if ( 0 == ( (int)Capabilities & (int)Rhino.PlugIns.LicenseCapabilities.CanBeEvaluated))
        {
          return true;
        }
        return false;
      } 
    }
    public bool EnableEvaluateButton { get { return (false == HideEvaluateButton); } }
    public string EvaluateVisiblity
    {
      get
      {
        if (HideEvaluateButton)
          return "Hidden";
        return "Visible";
      }
    }
    /// <summary>
    /// Reads the separate EvaluationIsExpired bit, so the evaluate button can be visible but
    /// disabled when both CanBeEvaluated and EvaluationIsExpired are set.
    /// </summary>
    public bool EvaluateIsEnabled           
    { 
      get 
      {
        if ( 0 == ( (int)Capabilities & (int)Rhino.PlugIns.LicenseCapabilities.EvaluationIsExpired ))
        {
          return true;
        }
        return false;
      } 
    }

    public ClientLicenseError LicenseError
    {
      get { return _licenseError; }
      set
      {
        if (SetProperty(value, ref _licenseError))
        {
          UpdateCaptionAndMessage();
        }
      }
    }

    public string ProductTitle
    {
      get { return _productTitle; }
      set
      {
        if (SetProperty(value, ref _productTitle))
        {
          UpdateCaptionAndMessage();
        }
      }
    }

    public BitmapImage Bitmap
    {
      get { return _bitmap; }
      set { SetProperty(value, ref _bitmap); }
    }
  }
}
