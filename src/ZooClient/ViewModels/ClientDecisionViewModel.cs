/*
 * Backs the dialog shown when a product's license is missing, expired or invalid, and records
 * which way out the user picked. Assigning LicenseError or ProductTitle rebuilds the caption and
 * message text that the view binds to. Each of the four commands closes the Window exposed by the
 * base view model through one helper, which sets the dialog result and stores the matching choice
 * in DecisionResult. The caller sets the product and error before showing the window and reads
 * DecisionResult once it has closed.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Rhino.UI;

namespace ZooClient.ViewModels
{
    internal class ClientDecisionViewModel : RhinoWindows.ViewModels.ViewModelBase
    {
        private System.Windows.Media.Imaging.BitmapImage _bitmap;
        private string _windowCaption = string.Empty;
        private string _message = string.Empty;
        /// <summary>
        /// Starts as Cancel, so a window closed in any way other than these commands reports
        /// Cancel.
        /// </summary>
        private ClientManager.ClientDecisionResult _decisionResult = ClientManager.ClientDecisionResult.Cancel;
        /// <summary>
        /// The caption and message start empty and are only filled when a setter below triggers a
        /// rebuild, not by this default.
        /// </summary>
        private ClientLicenseError _licenseError = ClientLicenseError.LicenseNotFound;
        private string _productTitle = string.Empty;

        public ClientDecisionViewModel()
        {
            // Converts the GDI+ system error icon into a WPF BitmapImage for the view; the using
            // block disposes the temporary GDI bitmap once it has been converted, and the "as"
            // cast leaves Bitmap null if the converter returns another type.
            RhinoWindows.Converters.ImageConverter convert = new RhinoWindows.Converters.ImageConverter();
            using (System.Drawing.Bitmap bitmap = System.Drawing.SystemIcons.Error.ToBitmap())
            {
                var b = convert.Convert(bitmap, typeof(System.Windows.Media.Imaging.BitmapImage), null, System.Globalization.CultureInfo.CurrentCulture) as System.Windows.Media.Imaging.BitmapImage;
                Bitmap = b;
            }
            // No can-execute delegate is passed, so all four buttons stay enabled.
            UpgradeButtonCommand = new RhinoWindows.Input.DelegateCommand(UpgradeButtonClicked, null);
            EnterLicenseButtonCommand = new RhinoWindows.Input.DelegateCommand(EnterLicenseButtonClicked, null);
            ZoolLicenseButtonCommand = new RhinoWindows.Input.DelegateCommand(ZooLicenseButtonClicked, null);
            CloseButtonCommand = new RhinoWindows.Input.DelegateCommand(CloseButtonClicked, null);
        }

        public ICommand UpgradeButtonCommand { get; private set; }
        public ICommand EnterLicenseButtonCommand { get; private set; }
        public ICommand ZoolLicenseButtonCommand { get; private set; }
        public ICommand CloseButtonCommand { get; private set; }

        private void UpgradeButtonClicked()
        {
            CloseWindow(true, ClientManager.ClientDecisionResult.BuyLicense);
        }
        private void EnterLicenseButtonClicked()
        {
            CloseWindow(true, ClientManager.ClientDecisionResult.EnterLicense);
        }
        private void ZooLicenseButtonClicked()
        {
            CloseWindow(true, ClientManager.ClientDecisionResult.ZooLicense);
        }
        private void CloseButtonClicked()
        {
            CloseWindow(false, ClientManager.ClientDecisionResult.Cancel);
        }

        /// <summary>
        /// Does nothing when no Window is attached, and in that case DecisionResult keeps its
        /// previous value. The three licensing choices give a true dialog result and Close gives
        /// false, so a caller can tell from ShowDialog alone whether a choice was made.
        /// </summary>
        private void CloseWindow(bool? dialogResult, ClientManager.ClientDecisionResult decisionResult)
        {
            if (null == Window)
                return;
            Window.DialogResult = dialogResult;
            Window.Close();
            DecisionResult = decisionResult;
        }

        private void UpdateCaptionAndMessage()
        {
            WindowCaption = string.Empty;
            StringBuilder msg = new StringBuilder();
            // LicenseInvalid and any value not listed share the default branch, so an unknown
            // error still gets the "invalid" wording.
            switch (LicenseError)
            {
                case ClientLicenseError.LicenseNotFound:
                    WindowCaption = string.Format(Localization.LocalizeString("{0} - License Not Found", 152), ProductTitle);
                    msg.AppendFormat(Localization.LocalizeString("A license for {0} was not found on your system.", 153), ProductTitle);
                    break;
                case ClientLicenseError.LicenseExpired:
                    WindowCaption = string.Format(Localization.LocalizeString("{0} - License Has Expired", 154), ProductTitle);
                    msg.AppendFormat(Localization.LocalizeString("Your license of {0} has expired.", 155), ProductTitle);
                    break;
                case ClientLicenseError.LicenseInvalid:
                default:
                    WindowCaption = string.Format(Localization.LocalizeString("{0} - License Is Invalid", 156), ProductTitle);
                    msg.AppendFormat(Localization.LocalizeString("Your license of {0} is invalid.", 157), ProductTitle);
                    break;
            }
            // These two parts are appended after the case-specific sentence; with ProductTitle
            // "Foo" and LicenseExpired the result is "Your license of Foo has expired.\nFoo will
            // not run without a valid license.\n\nWhat would you like to do?".
            msg.AppendFormat(Localization.LocalizeString("\n{0} will not run without a valid license.", 158), ProductTitle);
            msg.Append(Localization.LocalizeString("\n\nWhat would you like to do?", 159));
            Message = msg.ToString();
        }

        public string WindowCaption
        {
            get { return _windowCaption; }
            set { SetProperty(value, ref _windowCaption, "WindowCaption"); }
        }

        public string Message
        {
            get { return _message; }
            set { SetProperty(value, ref _message, "Message"); }
        }

        public ClientManager.ClientDecisionResult DecisionResult
        {
            get { return _decisionResult; }
            set { SetProperty(value, ref _decisionResult, "DecisionResult"); }
        }

        public ClientLicenseError LicenseError
        {
            get { return _licenseError; }
            set
            {
                // The text is only rebuilt when SetProperty returns true, so assigning the value
                // the field already holds leaves the caption and message as they are.
                if (SetProperty(value, ref _licenseError, "LicenseError"))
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
                if (SetProperty(value, ref _productTitle, "ProductTitle"))
                {
                    // Rebuilds with the current LicenseError, so the two properties can be
                    // assigned in either order.
                    UpdateCaptionAndMessage();
                }
            }
        }

        public System.Windows.Media.Imaging.BitmapImage Bitmap
        {
            get { return _bitmap; }
            set { SetProperty(value, ref _bitmap, "Bitmap"); }
        }


    }
}
