/*
 * Backs the license entry dialog, which has two modes: a standalone license (owner and product
 * key) or a network license served by a Zoo server that is either found automatically or named by
 * the user. Every PropertyChanged raised by this instance reruns the logic that enables the Test
 * and OK buttons. In network mode, OK only becomes available after TestButtonClicked has resolved
 * a host, echoed it through a ClientChannel and received a non-empty reply. Setting ProductTitle
 * derives the caption and directions, and setting TextMask pushes the mask into the WinForms
 * masked text box hosted by the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Rhino.UI;

namespace ZooClient.ViewModels
{
    internal class ClientLicenseViewModel : RhinoWindows.ViewModels.ViewModelBase
    {
        private string _windowCaption;
        private string _directions;
        private string _productTitle;
        private string _textMask;

        private bool _standaloneLicense;
        private string _registeredOwner;
        private string _registeredOrganization;
        private string _productKey;

        private bool _autoDetect;
        private string _zooServerName;

        private bool _bTested;
        private bool _testButtonIsEnabled;
        private bool _OkButtonIsEnabled;

        public ClientLicenseViewModel()
        {
            // Fields are assigned directly, so no PropertyChanged is raised here; for that reason
            // EnableButtonsHelper is called once by hand below.
            _windowCaption = "Window Caption";
            _directions = "Directions";
            _productTitle = "Product Title";
            _textMask = string.Empty;
            _registeredOwner = "Registered Owner";
            _registeredOrganization = "Registered Organization";
            _productKey = "Product Key";

            _zooServerName = "Zoo Server Name";
            // With the defaults (network mode, manual detection, a non-blank server name, not yet
            // tested), this enables Test and leaves OK disabled.
            EnableButtonsHelper();
            // Subscribed after the initial pass. It also fires for the TestButtonIsEnabled and
            // OkButtonIsEnabled changes that EnableButtonsHelper makes itself.
            this.PropertyChanged += (@sender, @event) =>
            {
                EnableButtonsHelper();
            };
            TestButtonCommand = new RhinoWindows.Input.DelegateCommand(TestButtonClicked, null);
        }

        public ICommand TestButtonCommand { get; private set; }

        private void TestButtonClicked()
        {
            // Not disposed; instead Default() is called before each message box so the box does
            // not appear under a wait cursor.
            WaitCursor waitCursor = new WaitCursor();

            string zooServer = string.Empty;
            string hostName = string.Empty;
            // Resolves a host name first, either from the default setting or by looking up the
            // trimmed server name the user typed; the connection is attempted only after this step
            // succeeds.
            if (AutoDetect)
            {
                hostName = ZooCommon.ZooClientSettings.DefaultHostName();
                if (string.IsNullOrEmpty(hostName))
                {
                    waitCursor.Default();
                    string msg = Localization.LocalizeString("Unable to detect Zoo server automatically.", 160);
                    ZooClientUtilities.MessageBoxWarning(this, msg);
                    // Switches the dialog to manual entry so the user can type a server name next.
                    ManualDetect = true;
                    return;
                }
            }
            else
            {
                zooServer = ZooServerName.Trim();
                if (string.IsNullOrEmpty(zooServer))
                {
                    // A blank name stops the test without showing a message.
                    return;
                }

                hostName = ZooCommon.ZooClientSettings.LookupHostName(zooServer);
                if (string.IsNullOrEmpty(hostName))
                {
                    waitCursor.Default();
                    string msg = string.Format(Localization.LocalizeString("Unable to find the Zoo server \"{0}\".", 161), zooServer);
                    ZooClientUtilities.MessageBoxWarning(this, msg);
                    return;
                }
            }

            try
            {
                string echo = string.Empty;
                // The channel is disposed as soon as the echo returns, so it is only used for this
                // one test.
                using (ClientChannel client = new ClientChannel())
                {
                    client.Create(hostName);
                    echo = client.Echo(hostName);
                }

                // A non-empty echo counts as success; an empty one is reported as a failed test.
                if (!string.IsNullOrEmpty(echo))
                {
                    if (AutoDetect)
                    {
                        // In auto-detect mode the name field is cleared, and in manual mode the
                        // trimmed name is written back, so later code reads exactly what was
                        // tested.
                        ZooServerName = string.Empty;
                    }
                    else
                    {
                        ZooServerName = zooServer;
                    }
                    // _bTested is a plain field and raises no PropertyChanged, which is why
                    // EnableButtonsHelper is called explicitly below to enable OK.
                    _bTested = true;

                    waitCursor.Default();
                    string msg = string.Empty;
                    if (AutoDetect)
                    {
                        msg = Localization.LocalizeString("Connectivity test with Zoo server successful.", 162);
                    }
                    else
                    {
                        msg = string.Format(Localization.LocalizeString("Connectivity test with the Zoo server \"{0}\" successful.", 163), zooServer);
                    }
                    ZooClientUtilities.MessageBoxInformation(this, msg);
                    EnableButtonsHelper();
                }
                else
                {
                    waitCursor.Default();
                    string msg = string.Empty;
                    if (AutoDetect)
                    {
                        msg = Localization.LocalizeString("Connectivity test with Zoo server failed.", 164);
                    }
                    else
                    {
                        msg = string.Format(Localization.LocalizeString("Connectivity test with the Zoo server \"{0}\" failed.", 165), zooServer);
                    }
                    ZooClientUtilities.MessageBoxWarning(this, msg);
                }
            }
            catch (ClientChannelException badness)
            {
                // Only ClientChannelException is caught here, and its message is shown as a
                // warning; any other exception escapes this handler.
                waitCursor.Default();
                string msg = badness.Message;
                ZooClientUtilities.MessageBoxWarning(this, msg);
            }
        }

        /// <summary>
        /// Recomputes both button states from scratch on every call and assigns them at the end, so
        /// a state left over from the other mode does not persist.
        /// </summary>
        private void EnableButtonsHelper()
        {
            bool bEnableTestButton = false;
            bool bEnableOkButton = false;

            if ( StandaloneLicense )
            {
                string regOwner = RegisteredOwner;
                if (!string.IsNullOrWhiteSpace(regOwner))
                {
                    // ProductKey must not be null here, because Trim is called on it. An owner of
                    // "   " blocks OK, since whitespace-only text counts as blank.
                    string productKey = ProductKey.Trim();
                    if (!string.IsNullOrEmpty(productKey))
                    {
                        bEnableOkButton = true;
                    }
                }
            }
            else
            {
                string server = ZooServerName;
                // Auto-detect enables Test even when the server name is blank, which matters after
                // a successful auto test clears the name.
                if (!string.IsNullOrWhiteSpace(server) || AutoDetect)
                {
                    bEnableTestButton = true;
                    // OK also requires a successful connectivity test in this mode; entering a
                    // server name alone is not enough.
                    if( _bTested )
                    {
                        bEnableOkButton = true;
                    }
                }
            }
            TestButtonIsEnabled = bEnableTestButton;
            OkButtonIsEnabled = bEnableOkButton;
        }

        public string WindowCaption
        {
            get { return _windowCaption; }
            set { SetProperty(value, ref _windowCaption, "WindowCaption"); }
        }

        public string Directions
        {
            get { return _directions; }
            set { SetProperty(value, ref _directions, "Directions"); }
        }

        public string ProductTitle
        {
            get { return _productTitle; }
            set
            {
                if(SetProperty(value, ref _productTitle, "ProductTitle"))
                {
                    // The caption and directions are only derived when the title actually changes;
                    // assigning WindowCaption directly later overrides them.
                    WindowCaption = string.Format(Localization.LocalizeString("{0} - Licensing", 166), _productTitle);
                    Directions = string.Format(Localization.LocalizeString("Please provide the following information about your {0} license.", 167), _productTitle);
                }
            }
        }

        public string TextMask
        {
            get { return _textMask; }

            set {
                if (SetProperty(value, ref _textMask, "TextMask"))
                {
                    // The mask is only applied when the attached window is a ClientLicenseWindow
                    // whose host holds a MaskedTextBox; otherwise the value is only stored, and
                    // this setter does not apply it later.
                    var window = Window as Win.ClientLicenseWindow;
                    if (null != window)
                    {
                        var maskedTextBox = window.LicenseTextBoxHost.Child as System.Windows.Forms.MaskedTextBox;
                        if (null != maskedTextBox)
                            maskedTextBox.Mask = _textMask;
                    }
                }
            }

        }

        public bool StandaloneLicense
        {
            get { return _standaloneLicense; }
            set
            {
                if (SetProperty(value, ref _standaloneLicense, "StandaloneLicense"))
                {
                    // NetworkLicense has no field of its own, so bindings to it are notified by
                    // hand whenever StandaloneLicense changes.
                    RaisePropertyChanged(() => NetworkLicense);
                }
            }
        }

        public bool NetworkLicense
        {
            get { return !StandaloneLicense; }
            // Writes through StandaloneLicense, so the notifications and the button update come
            // from that setter.
            set { StandaloneLicense = !value; }
        }

        public string RegisteredOwner
        {
            get { return _registeredOwner; }

            set { SetProperty(value, ref _registeredOwner, "RegisteredOwner"); }
        }

        public string RegisteredOrganization
        {
            get { return _registeredOrganization; }

            set { SetProperty(value, ref _registeredOrganization, "RegisteredOrganization"); }
        }

        public string ProductKey
        {
            get { return _productKey; }
            set { SetProperty(value, ref _productKey, "ProductKey"); }
        }

        public bool AutoDetect
        {
            get { return _autoDetect; }
            set {
                if (SetProperty(value, ref _autoDetect, "AutoDetect"))
                {
                    // ManualDetect is derived from AutoDetect, so it is notified here the same way
                    // NetworkLicense is.
                    RaisePropertyChanged(() => ManualDetect);
                }
            }
        }

        public bool ManualDetect
        {
            get { return !AutoDetect; }
            set { AutoDetect = !value; }
        }

        public string ZooServerName
        {
            get { return _zooServerName; }
            set { SetProperty(value, ref _zooServerName, "ZooServerName"); }
        }

        public bool TestButtonIsEnabled
        {
            get { return _testButtonIsEnabled; }
            set { SetProperty(value, ref _testButtonIsEnabled, "TestButtonIsEnabled"); }
        }

        public bool OkButtonIsEnabled
        {
            get { return _OkButtonIsEnabled; }
            set { SetProperty(value, ref _OkButtonIsEnabled, "OkButtonIsEnabled"); }
        }
    }
}
