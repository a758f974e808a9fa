/*
 * Backs a dialog for choosing a Zoo server, either by typed name or by automatic detection. The
 * user runs a connectivity test, and OK becomes enabled only after a successful test. Every
 * PropertyChanged event reruns EnableButtonsHelper, so the enable flags follow ZooServerName and
 * AutoDetect. TestButtonClicked resolves a host through ZooClientSettings, echoes it over a
 * ClientChannel and sets _bTested on success. The caption and message are built in the constructor
 * and whenever ProductTitle changes, reading ConvertLicense at that moment, so set ConvertLicense
 * before ProductTitle.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using RhinoWindows.Input;
using RhinoWindows.ViewModels;

namespace ZooClient.ViewModels
{
  class ZooServerViewModel : ViewModelBase
  {
    private string _windowCaption;
    private string _message;
    private string _productTitle;
    private string _zooServerName;
    private bool _autoDetect;
    private string _zooHostName;
    private bool _convertLicense;
    private bool _testButtonIsEnabled;
    private bool _OkButtonIsEnabled;
    /// <summary>
    /// Set to true after a successful echo. Together with a non-blank name or AutoDetect, it
    /// enables OK.
    /// </summary>
    private bool _bTested = false;

    private bool _bAllowChangeLicensing = false;
    private bool _bChangeLicensing = false;
    
    public ZooServerViewModel()
    {
      // These initial values keep the strings non-null. EnableButtonsHelper calls Trim on
      // ZooServerName, so assigning null to it would throw on the next property change.
      _windowCaption = "Window Caption";
      _message = "Message string";
      _productTitle = "Product Title";
      _zooServerName = "Zoo Server Name";
      _zooHostName = "Zoo Host Name";

      // EnableButtonsHelper sets properties that raise PropertyChanged again, so it re-enters; the
      // second pass computes the same values.
      PropertyChanged += (sender, e) => EnableButtonsHelper();

      UpdateCaptionAndMessage();

      TestButtonCommand = new DelegateCommand(TestButtonClicked, null);
    }

    private void UpdateCaptionAndMessage()
    {
      if (ConvertLicense)
      {
        WindowCaption = string.Format(Rhino.UI.Localization.LocalizeString("{0} - Convert License", 176), ProductTitle);
      }
      else
      {
        WindowCaption = string.Format(Rhino.UI.Localization.LocalizeString("{0} - Zoo Not Found", 177), ProductTitle);
      }

      if (ConvertLicense)
      {
        Message = string.Format(Rhino.UI.Localization.LocalizeString("{0} is being converted to a Network Node.", 178), ProductTitle);
      }
      else
      {
        Message = string.Format(Rhino.UI.Localization.LocalizeString("{0} is installed as a Network Node.", 179), ProductTitle);
      }
    }

    private void EnableButtonsHelper()
    {
      bool testButtonIsEnabled = false;
      bool okButtonIsEnabled = false;
      string name = ZooServerName.Trim();
      // For example, a name of only spaces with AutoDetect off trims to empty, so both buttons are
      // disabled. The name "srv" before any test enables Test but leaves OK disabled.
      if (!string.IsNullOrEmpty(name) || AutoDetect)
      {
        testButtonIsEnabled = true;
        if (_bTested)
        {
          okButtonIsEnabled = true;
        }
      }
      TestButtonIsEnabled = testButtonIsEnabled;
      OkButtonIsEnabled = okButtonIsEnabled;
    }

    public ICommand TestButtonCommand { get; private set; }

    private void TestButtonClicked()
    {
      // The wait cursor is switched back with Default before each message box is shown.
      WaitCursor waitCursor = new WaitCursor();

      string name = string.Empty;
      string host = string.Empty;

      // If auto-detection finds no host, the user is warned and the dialog switches to manual
      // entry. Setting ManualDetect to true sets AutoDetect to false.
      if (AutoDetect)
      {
        host = ZooCommon.ZooClientSettings.DefaultHostName();
        if (string.IsNullOrEmpty(host))
        {
          waitCursor.Default();
          string message = Rhino.UI.Localization.LocalizeString("Unable to detect Zoo server automatically.", 180);
          ZooClientUtilities.MessageBoxWarning(message);
          ManualDetect = true;
          return;
        }
      }
      else
      {
        name = ZooServerName.Trim();
        if (string.IsNullOrEmpty(name))
        {
          return;
        }
        // A typed name is resolved to a host first. If it cannot be resolved, no channel is
        // opened.
        host = ZooCommon.ZooClientSettings.LookupHostName(name);
        if (string.IsNullOrEmpty(host))
        {
          waitCursor.Default();
          string message = string.Format(Rhino.UI.Localization.LocalizeString("Unable to find the Zoo server \"{0}\".", 181), name);
          ZooClientUtilities.MessageBoxWarning(message);
          return;
        }
      }

      try
      {
        string serverEcho = string.Empty;
        // A non-empty echo from the host counts as success, and an empty one as failure.
        using (ClientChannel channel = new ClientChannel())
        {
          channel.Create(host);
          serverEcho = channel.Echo(host);
          channel.Dispose();
        }
        if (!string.IsNullOrEmpty(serverEcho))
        {
          // Under auto-detect the name field is cleared; otherwise the trimmed name is written
          // back.
          if (AutoDetect)
          {
            this.ZooServerName = string.Empty;
          }
          else
          {
            this.ZooServerName = name;
          }
          _bTested = true;
          waitCursor.Default();
          string message = string.Empty;
          if (AutoDetect)
          {
            message = Rhino.UI.Localization.LocalizeString("Connectivity test with Zoo server successful.", 182);
          }
          else
          {
            message = string.Format(Rhino.UI.Localization.LocalizeString("Connectivity test with the Zoo server \"{0}\" successful.", 183), name);
          }
          ZooClientUtilities.MessageBoxInformation(message);
          // Called directly because setting _bTested raises no event, and ZooServerName may not
          // have changed.
          EnableButtonsHelper();
        }
        else
        {
          waitCursor.Default();
          string message = string.Empty;
          if (AutoDetect)
          {
            message = Rhino.UI.Localization.LocalizeString("Connectivity test with Zoo server failed.", 184);
          }
          else
          {
            message = string.Format(Rhino.UI.Localization.LocalizeString("Connectivity test with the Zoo server \"{0}\" failed.", 185), name);
          }
          ZooClientUtilities.MessageBoxWarning(message);
        }
      }
      catch (ClientChannelException e)
      {
        // Only ClientChannelException is caught and shown as a warning; other exceptions propagate
        // to the caller.
        waitCursor.Default();
        string message = e.Message;
        ZooClientUtilities.MessageBoxWarning(message);
      }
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

    public string ZooServerName
    {
      get { return _zooServerName; }
      set { SetProperty(value, ref _zooServerName); }
    }

    public bool AutoDetect
    {
      get { return _autoDetect; }
      set
      {
        if (SetProperty(value, ref _autoDetect))
        {
          // ManualDetect has no field of its own, so its change is raised here to keep both
          // bindings in step.
          RaisePropertyChanged(() => ManualDetect);
        }
      }
    }

    public bool ManualDetect
    {
      get { return !AutoDetect; }
      set { AutoDetect = !value; }
    }

    public string ZooHostName
    {
      get { return _zooHostName; }
      set { SetProperty(value, ref _zooHostName); }
    }

    /// <summary>
    /// Changing this does not rebuild the caption or message on its own.
    /// </summary>
    public bool ConvertLicense
    {
      get { return _convertLicense; }
      set { SetProperty(value, ref _convertLicense); }
    }

    public bool TestButtonIsEnabled
    {
      get { return _testButtonIsEnabled; }
      set { SetProperty(value, ref _testButtonIsEnabled); }
    }

    public bool OkButtonIsEnabled
    {
      get { return _OkButtonIsEnabled; }
      set { SetProperty(value, ref _OkButtonIsEnabled); }
    }


    /// <summary>
    /// Stored and raised as plain flags; no other code in this class reads them.
    /// </summary>
    public bool AllowChangeLicensing
    {
      get { return _bAllowChangeLicensing; }
      set { SetProperty(value, ref _bAllowChangeLicensing); }
    }

    public bool ChangeLicensing
    {
      get { return _bChangeLicensing; }
      set { SetProperty(value, ref _bChangeLicensing); }
    }
  }
}
