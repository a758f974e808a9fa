/*
 * A licensing dialog that explains a failed cloud lease and offers ways out: add a license, join a
 * team, contact admins, try again or log out. The dialog only lays out its controls and wires no
 * click handlers itself. The buttons are exposed as get-only properties so that the code showing
 * the dialog can attach the actions.
 */
#pragma warning disable CS1591

using Eto.Drawing;
using Eto.Forms;
using Rhino.UI;
using System;

namespace ZooClient.EtoUI
{
    internal class CloudZooLeaseErrorModal : Dialog
    {
        public Label Message { get; }
        public LinkButton AddLicenseButton { get; }
        public LinkButton JoinTeamButton { get; }
        public Button Logout { get; }
        public LinkButton ContactAdminsButton { get; }
        public Button TryAgainButton { get; }

        /// <summary>
        /// Static, so the label is localized once for the whole process rather than once per
        /// dialog.
        /// </summary>
        static string m_logout = Localization.LocalizeString("Logout", 75);

        public CloudZooLeaseErrorModal()
        {
            // The message label is fixed at 480 pixels wide and left-aligned, while the other
            // items are centered.
            Message = new Label { Width = 480 };
            AddLicenseButton = new LinkButton { Text = Localization.LocalizeString("Add a License", 35) };
            JoinTeamButton = new LinkButton { Text = Localization.LocalizeString("Join a Team", 36) };
            Logout = new Button { Text = m_logout };
            ContactAdminsButton = new LinkButton { Text = Localization.LocalizeString("Contact team admin(s)", 37) };
            TryAgainButton = new Button { Text = Localization.LocalizeString("Try Again", 38) };

            Title = Localization.LocalizeString("Licensing", 39);
            Topmost = true;
            // When a user is logged in, their name is appended after the localized "Logout" text;
            // otherwise the plain text is used.
            Logout.Text = !String.IsNullOrEmpty(Rhino.RhinoApp.LoggedInUserName) ? $"{m_logout} {Rhino.RhinoApp.LoggedInUserName}" : m_logout;
            Content = new StackLayout
            {
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Spacing = 10,
                Padding = 10,
                Items =
                {
                    new StackLayoutItem(Message, HorizontalAlignment.Left, false ),
                    Localization.LocalizeString("You may need to:", 45),
                    AddLicenseButton,
                    JoinTeamButton,
                    ContactAdminsButton,
                    Localization.LocalizeString("Then:", 46),
                    TryAgainButton,
                    Localization.LocalizeString("Or:", 76),
                    Logout
                }
            };
        }
    }
}
