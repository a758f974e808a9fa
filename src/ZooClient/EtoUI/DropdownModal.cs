/*
 * A dialog that shows a message above a ListBox that callers fill with entries, plus two buttons.
 * "Other Options" closes the dialog and doubles as the abort button. "Get License" only raises
 * OnTryAgainButtonClicked and leaves the dialog open, so the subscriber decides what happens next,
 * such as reading EntityList and closing.
 */
using Eto.Forms;
using Rhino.UI;
using System;

namespace ZooClient.EtoUI
{
    public class DropdownModal : Dialog
    {
        public ListBox EntityList { get; private set; }
        public Label MessageLabel { get; private set; }

        // Whether to center the modal on the screen
        public DropdownModal(string message, bool centerOnScreen=true)
        {
            Topmost = true;

            // The top-left corner is placed at the screen middle minus half the current client
            // size. For example, a screen middle of (960, 540) and a 400×300 client area give
            // (760, 390).
            if (centerOnScreen)
            {
                var screen_bounds = Screen.Bounds;
                Location = new Eto.Drawing.Point((int)screen_bounds.MiddleX - ClientSize.Width / 2, (int)screen_bounds.MiddleY - ClientSize.Height / 2);
            }

            // cancel button
            var btn_options = new Button { Text = Localization.LocalizeString("Other Options", 13) };
            btn_options.Click += (sender, e) =>
            {
                Close();
            };
            // As AbortButton it is also triggered by the Escape key, so escaping and choosing
            // other options both just close the dialog.
            AbortButton = btn_options;

            // try again button
            var try_again = new Button { Text = Localization.LocalizeString("Get License", 47) };
            try_again.Click += (sender, e) =>
            {
                OnTryAgainButtonClicked?.Invoke(this, e);
            };

            MessageLabel = new Label
            {
                Text = message
            };

            EntityList = new ListBox();

            // The null items and StackLayoutItem(null) are expanding spacers; the null at the
            // start of the inner row pushes both buttons to the right edge.
            Content = new StackLayout
            {
                Orientation = Orientation.Vertical,
                Padding = 10,
                Spacing = 10,
                HorizontalContentAlignment = HorizontalAlignment.Stretch,
                Items = {
                    new StackLayoutItem(null),
                    MessageLabel,
                    EntityList,
                    null,
                    new StackLayout
                    {
                        Orientation = Orientation.Horizontal,
                        Spacing = 10,
                        Items = {
                            null,
                            try_again,
                            btn_options
                        }
                    }
                }
            };
        }


        /// <summary>
        /// Raised on every "Get License" click, with the dialog as sender.
        /// </summary>
        public event EventHandler<EventArgs> OnTryAgainButtonClicked;
    }
}
