using System;
using System.Linq;
using System.Text;

namespace ZooCommon
{
    /// <summary>
    ///  Defines constants that specify which buttons are displayed on a message box.
    /// </summary>
    public enum ZooMessageBoxButtons
    {
        /// <summary>
        /// The message box displays an OK button.
        /// </summary>
        OK, 
        /// <summary>
        /// The message box display OK and Cancel buttons.
        /// </summary>
        OKCancel,
        /// <summary>
        /// The message box displays Abort, Retry, and Ignore buttons.
        /// </summary>
        AbortRetryIgnore,
        /// <summary>
        /// The message box displays Yes, No, and Cancel buttons.
        /// </summary>
        YesNoCancel,
        /// <summary>
        /// The message box displays Yes and No buttons.
        /// </summary>
        YesNo,
        /// <summary>
        /// The message box displays Retry and Cancel buttons.
        /// </summary>
        RetryCancel
    }

    /// <summary>
    /// Defines constants that specify the default button for a message box.
    /// </summary>
    /// <filterpriority>1</filterpriority>
    public enum ZooMessageBoxDefaultButton
    {
        /// <summary>
        /// The first button on the message box is the default button.
        /// </summary>
        Button1 = 0,
        /// <summary>
        /// The second button on the message box is the default button.
        /// </summary>
        Button2 = 256,
        /// <summary>
        /// The third button on the message box is the default button.
        /// </summary>
        Button3 = 512,
    }

    /// <summary>
    /// Defines constants that specify the icon that is displayed on a message box.
    /// </summary>
    public enum ZooMessageBoxIcon
    {
        /// <summary>
        /// The message box displays no icon.
        /// </summary>
        None = 0,
        /// <summary>
        /// The message box displays an error icon.
        /// </summary>
        Error = 16,
        /// <summary>
        /// The message box displays a question mark icon.
        /// </summary>
        Question = 32,
        /// <summary>
        /// The message box displays a warning icon.
        /// </summary>
        Warning = 48,
        /// <summary>
        /// The message box displays an information icon.
        /// </summary>
        Information = 64
    }

    /// <summary>
    /// Flags: ConvertOptions casts these straight to WinForms MessageBoxOptions, so each value must
    /// equal its WinForms counterpart. Combined bits pass through unchanged, and 0 means no options
    /// even though no member is named for it.
    /// </summary>
    [Flags]
    public enum ZooMessageBoxOptions
    {
        /// <summary>
        /// The message box is displayed on the active 
        /// desktop.
        /// </summary>
        DefaultDesktopOnly = 131072,
        /// <summary>
        /// The text is right-aligned.
        /// </summary>
        RightAlign = 524288,
        /// <summary>
        /// Displays message box text using right-to-left 
        /// reading order on Hebrew and Arabic systems.
        /// </summary>
        RtlReading = 1048576,
        /// <summary>
        /// The message box is displayed on the active desktop.
        /// </summary>
        /// <filterpriority>1</filterpriority>
        ServiceNotification = 2097152
    }

    /// <summary>
    /// Defines constants that specify which message box button is clicked by 
    /// the user.
    /// </summary>
    /// <filterpriority>1</filterpriority>
    public enum ZooMessageBoxResult
    {
        /// <summary>
        /// Nothing is returned from the dialog box. This means that the modal dialog continues running.
        /// </summary>
        None = 0,
        /// <summary>
        /// The dialog box return value is OK (usually sent from a button labeled OK).
        /// </summary>
        OK, 
        /// <summary>
        /// The dialog box return value is Cancel (usually sent from a button labeled Cancel).
        /// </summary>
        Cancel,
        /// <summary>
        /// The dialog box return value is Abort (usually sent from a button labeled Abort).
        /// </summary>
        Abort,
        /// <summary>
        /// The dialog box return value is Retry (usually sent from a button labeled Retry).
        /// </summary>
        Retry,
        /// <summary>
        /// The dialog box return value is Ignore (usually sent from a button labeled Ignore).
        /// </summary>
        Ignore,
        /// <summary>
        /// The dialog box return value is Yes (usually sent from a button labeled Yes).
        /// </summary>
        Yes,
        /// <summary>
        /// The dialog box return value is No (usually sent from a button labeled No).
        /// </summary>
        No
    }

    /// <summary>
    /// Displays a message box that has a message and that returns a result.
    /// </summary>
    /// <filterpriority>1</filterpriority>
    internal class ZooMessageBox
    {
        #region <<< constants >>>

        // constants for Win32 API calls
        public const int WH_CALLWNDPROCRET = 12;
        #endregion <<< constants >>>

        #region <<< enumerations >>>
        /// <summary>
        /// Only HCBT_ACTIVATE is used. The hook procedure compares its value, 5, with the message
        /// id of each message it sees.
        /// </summary>
        public enum CbtHookAction : int
        {
            HCBT_MOVESIZE = 0,
            HCBT_MINMAX = 1,
            HCBT_QS = 2,
            HCBT_CREATEWND = 3,
            HCBT_DESTROYWND = 4,
            HCBT_ACTIVATE = 5,
            HCBT_CLICKSKIPPED = 6,
            HCBT_KEYSKIPPED = 7,
            HCBT_SYSCOMMAND = 8,
            HCBT_SETFOCUS = 9
        }
        #endregion <<< enumerations >>>

        #region <<< structs >>>
        /// <summary>
        /// PtrToStructure reads this with default sequential layout, so field order and sizes must
        /// mirror the native struct. Reordering or resizing a field shifts every field after it.
        /// </summary>
        public struct CWPRETSTRUCT
        {
            public IntPtr lResult;
            public IntPtr lParam;
            public IntPtr wParam;
            public uint message;
            public IntPtr hwnd;
        };
        #endregion <<< structs >>>

        #region <<< delegates >>>
        /// <summary>
        /// Matches the native hook callback signature. The instance passed to the OS is the one
        /// held in m_hookproc.
        /// </summary>
        public delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);
        public delegate void TimerProc(IntPtr hWnd, uint uMsg, UIntPtr nIDEvent, uint dwTime);
        #endregion <<< delegates >>>

        #region <<< interops >>>
        /// <summary>
        /// SetWindowsHookEx needs the OS thread id. Managed thread ids are not OS thread ids.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll")]
        private static extern int GetCurrentThreadId();

        /// <summary>
        /// The native call fills a RECT of left, top, right, bottom. Marshalled into a Rectangle,
        /// these land in X, Y, Width and Height, so Width and Height hold the right and bottom
        /// edges, not the size.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, ref System.Drawing.Rectangle lpRect);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern UIntPtr SetTimer(IntPtr hWnd, UIntPtr nIDEvent, uint uElapse, TimerProc lpTimerFunc);

        [System.Runtime.InteropServices.DllImport("User32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Called with a zero module handle and the current thread id, so the hook covers only
        /// windows on the calling thread.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern int UnhookWindowsHookEx(IntPtr idHook);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern IntPtr CallNextHookEx(IntPtr idHook, int nCode, IntPtr wParam, IntPtr lParam);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern int GetWindowTextLength(IntPtr hWnd);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern int GetWindowText(IntPtr hWnd, System.Text.StringBuilder text, int maxLength);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern int EndDialog(IntPtr hDlg, IntPtr nResult);
        #endregion <<< interops >>>

        /// <summary>
        /// Converts from WinForms.DialogResult to ZooMessageBoxResult
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private static ZooMessageBoxResult ConvertDialogResult(System.Windows.Forms.DialogResult result)
        {
            // Any DialogResult not listed below is reported as Cancel.
            switch (result)
            {
                case System.Windows.Forms.DialogResult.None:
                    return ZooMessageBoxResult.None;
                case System.Windows.Forms.DialogResult.OK:
                    return ZooMessageBoxResult.OK;
                case System.Windows.Forms.DialogResult.Cancel:
                    return ZooMessageBoxResult.Cancel;
                case System.Windows.Forms.DialogResult.Abort:
                    return ZooMessageBoxResult.Abort;
                case System.Windows.Forms.DialogResult.Retry:
                    return ZooMessageBoxResult.Retry;
                case System.Windows.Forms.DialogResult.Ignore:
                    return ZooMessageBoxResult.Ignore;
                case System.Windows.Forms.DialogResult.Yes:
                    return ZooMessageBoxResult.Yes;
                case System.Windows.Forms.DialogResult.No:
                    return ZooMessageBoxResult.No;
                default:
                    return ZooMessageBoxResult.Cancel;
            }
        }

        /// <summary>
        /// Converts from ZooMessageBoxButtons to WinForms.MessageBoxButtons
        /// </summary>
        /// <param name="buttons"></param>
        /// <returns></returns>
        private static System.Windows.Forms.MessageBoxButtons ConvertButtons(ZooMessageBoxButtons buttons)
        {
            // Any value outside the enum falls back to a single OK button.
            switch (buttons)
            {
                case ZooMessageBoxButtons.OK:
                    return System.Windows.Forms.MessageBoxButtons.OK;
                case ZooMessageBoxButtons.AbortRetryIgnore:
                    return System.Windows.Forms.MessageBoxButtons.AbortRetryIgnore;
                case ZooMessageBoxButtons.OKCancel:
                    return System.Windows.Forms.MessageBoxButtons.OKCancel;
                case ZooMessageBoxButtons.RetryCancel:
                    return System.Windows.Forms.MessageBoxButtons.RetryCancel;
                case ZooMessageBoxButtons.YesNo:
                    return System.Windows.Forms.MessageBoxButtons.YesNo;
                case ZooMessageBoxButtons.YesNoCancel:
                    return System.Windows.Forms.MessageBoxButtons.YesNoCancel;
                default:
                    return System.Windows.Forms.MessageBoxButtons.OK;
            }
        }

        /// <summary>
        /// Converts from ZooMessageBoxDefaultButton to WinForms.MessageBoxDefaultButton
        /// </summary>
        /// <param name="defaultButton"></param>
        /// <returns></returns>
        private static System.Windows.Forms.MessageBoxDefaultButton ConvertDefaultButton(ZooMessageBoxDefaultButton defaultButton)
        {
            // Only Button2 and Button3 are matched. Every other value, including undefined ones,
            // gives Button1.
            switch (defaultButton)
            {
                case ZooMessageBoxDefaultButton.Button3:
                    return System.Windows.Forms.MessageBoxDefaultButton.Button3;
                case ZooMessageBoxDefaultButton.Button2:
                    return System.Windows.Forms.MessageBoxDefaultButton.Button2;
                default:
                    return System.Windows.Forms.MessageBoxDefaultButton.Button1;
            }
        }

        /// <summary>
        /// Converts from ZooMessageBoxIcon to WinForms.MessageBoxIcon
        /// </summary>
        /// <param name="icon"></param>
        /// <returns></returns>
        private static System.Windows.Forms.MessageBoxIcon ConvertIcon(ZooMessageBoxIcon icon)
        {
            // Unlisted values, None included, give no icon.
            switch (icon)
            {
                case ZooMessageBoxIcon.Error:
                    return System.Windows.Forms.MessageBoxIcon.Error;
                case ZooMessageBoxIcon.Information:
                    return System.Windows.Forms.MessageBoxIcon.Information;
                case ZooMessageBoxIcon.Question:
                    return System.Windows.Forms.MessageBoxIcon.Question;
                case ZooMessageBoxIcon.Warning:
                    return System.Windows.Forms.MessageBoxIcon.Warning;
                default:
                    return System.Windows.Forms.MessageBoxIcon.None;
            }
        }

        /// <summary>
        /// Converts from ZooMessageBoxOptions to WinForms.MessageBoxOptions
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        private static System.Windows.Forms.MessageBoxOptions ConvertOptions(ZooMessageBoxOptions options)
        {
            // Plain cast with no validation here, so any bits set in options are handed to
            // WinForms as they are.
            return (System.Windows.Forms.MessageBoxOptions)options;
        }

        /// <summary>
        /// Converts from ZooMessageBoxResult to ZooMessageBoxResult
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        private static ZooMessageBoxResult ConvertDialogResult(ZooMessageBoxResult result)
        {
            return result;
        }

        /// <summary>
        /// Wraps the window that owns the box and that it is centred over. The owner overloads of
        /// Show treat a null Owner the same as a null OwnerWindow and show an ownerless box.
        /// </summary>
        public class OwnerWindow
        {
            public readonly System.Windows.Forms.IWin32Window Owner;

            public OwnerWindow(System.Windows.Forms.IWin32Window owner)
            {
                this.Owner = owner;
            }

            // <summary>
            // Create OwnerWindow object from Rhino.  Call this function with
            // RhinoWindows.Forms.WindowsInterop.ObjectAsIWin32Window()
            // </summary>
            public static OwnerWindow FromObject(System.Object owner)
            {
                // The type and method are looked up by name at run time. If either can't be found,
                // null is returned and callers of Show get an ownerless box.
                System.Type rhinowindows_interop_type = System.Type.GetType("RhinoWindows.Forms.WindowsInterop");
                if (null == rhinowindows_interop_type)
                    return null;

                System.Reflection.MethodInfo iwin32_info = rhinowindows_interop_type.GetMethod("ObjectAsIWin32Window");
                if (null == iwin32_info)
                    return null;

                // The "as" cast yields null when the result isn't an IWin32Window. An OwnerWindow
                // is still returned in that case, but its Owner is null.
                return new OwnerWindow(iwin32_info.Invoke(null, new object[] { owner }) as System.Windows.Forms.IWin32Window);
            }
        }

        /// <summary>
        /// May return null at either lookup, or an OwnerWindow whose Owner is null. Show accepts
        /// both.
        /// </summary>
        public static OwnerWindow MainRhinoWindow()
        {
            System.Type rhinoapp_type = System.Type.GetType("Rhino.RhinoApp");
            if (null == rhinoapp_type)
                return null;

            System.Reflection.MethodInfo mainwindow_info = rhinoapp_type.GetMethod("MainWindow");
            if (null == mainwindow_info)
                return null;

            // MainWindow is invoked as a static method with no arguments, and its result goes
            // through FromObject.
            return OwnerWindow.FromObject(mainwindow_info.Invoke(null, null));
        }

        #region <<< MessageBox.Show methods >>>
        /// <summary>
        ///  Displays a message box with specified text. 
        /// </summary>
        /// <param name="text">The text to display in the message box.</param>
        /// <returns>One of the ZooMessageBoxResult values.</returns>
        public static ZooMessageBoxResult Show(string text)
        {
            // No owner is passed here, but m_owner keeps the last owner given to an owner
            // overload. If that is set, this call still installs the hook and centres the box over
            // that earlier owner.
            Initialize();
            return ConvertDialogResult(System.Windows.Forms.MessageBox.Show(text));
        }

        /// <summary>
        /// Displays a message box in front of the specified object and with the 
        /// specified text and caption.
        /// </summary>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="caption">The text to display in the title bar of the message box.</param>
        /// <returns>One of the ZooMessageBoxResult values.</returns>
        public static ZooMessageBoxResult Show(string text, string caption)
        {
            Initialize();
            return ConvertDialogResult(System.Windows.Forms.MessageBox.Show(text, caption));
        }

        /// <summary>
        /// Displays a message box in front of the specified object and with the 
        /// specified text, caption, and buttons.
        /// </summary>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="caption">The text to display in the title bar of the message box.</param>
        /// <param name="buttons">One of the ZooMessageBoxButtons values that specifies which buttons to display in the message box. </param>
        /// <returns>One of the ZooMessageBoxResult values.</returns>
        public static ZooMessageBoxResult Show(string text, string caption, ZooMessageBoxButtons buttons)
        {
            Initialize();
            return ConvertDialogResult(System.Windows.Forms.MessageBox.Show(text, caption, ConvertButtons(buttons)));
        }

        /// <summary>
        /// Displays a message box in front of the specified object and with the 
        /// specified text, caption, buttons, and icon.
        /// </summary>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="caption">The text to display in the title bar of the message box.</param>
        /// <param name="buttons">One of the ZooMessageBoxButtons values that specifies which buttons to display in the message box. </param>
        /// <param name="icon">One of the ZooMessageBoxIcon values that specifies which icon to display in the message box. </param>
        /// <returns>One of the ZooMessageBoxResult values.</returns>
        public static ZooMessageBoxResult Show(string text, string caption, ZooMessageBoxButtons buttons, ZooMessageBoxIcon icon)
        {
            Initialize();
            return ConvertDialogResult(System.Windows.Forms.MessageBox.Show(text, caption, ConvertButtons(buttons), ConvertIcon(icon)));
        }

        /// <summary>
        /// Displays a message box in front of the specified object and with the 
        /// specified text, caption, buttons, icon, and default button.
        /// </summary>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="caption">The text to display in the title bar of the message box.</param>
        /// <param name="buttons">One of the ZooMessageBoxButtons values that specifies which buttons to display in the message box. </param>
        /// <param name="icon">One of the ZooMessageBoxIcon values that specifies which icon to display in the message box. </param>
        /// <param name="defButton">One of the ZooMessageBoxDefaultButton values that specifies the default button for the message box. </param>
        /// <returns>One of the ZooMessageBoxResult values.</returns>
        public static ZooMessageBoxResult Show(string text, string caption, ZooMessageBoxButtons buttons, ZooMessageBoxIcon icon, ZooMessageBoxDefaultButton defButton)
        {
            Initialize();
            return ConvertDialogResult(System.Windows.Forms.MessageBox.Show(text, caption, 
                ConvertButtons(buttons), ConvertIcon(icon), ConvertDefaultButton(defButton)));
        }

        /// <summary>
        /// Displays a message box in front of the specified object and with the specified text, caption, 
        /// buttons, icon, default button, and options.
        /// </summary>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="caption">The text to display in the title bar of the message box.</param>
        /// <param name="buttons">One of the ZooMessageBoxButtons values that specifies which buttons to display in the message box. </param>
        /// <param name="icon">One of the ZooMessageBoxIcon values that specifies which icon to display in the message box. </param>
        /// <param name="defButton">One of the ZooMessageBoxDefaultButton values that specifies the default button for the message box. </param>
        /// <param name="options">One of the ZooMessageBoxOptions values that specifies which display and association options will be used for the message box. You may pass in 0  if you wish no options. </param>
        /// <returns>One of the ZooMessageBoxResult values.</returns>
        public static ZooMessageBoxResult Show(string text, string caption, ZooMessageBoxButtons buttons, ZooMessageBoxIcon icon, ZooMessageBoxDefaultButton defButton, ZooMessageBoxOptions options)
        {
            Initialize();
            return ConvertDialogResult(System.Windows.Forms.MessageBox.Show(text, caption, 
                ConvertButtons(buttons), ConvertIcon(icon), ConvertDefaultButton(defButton), ConvertOptions(options)));
        }

        /// <summary>
        /// Displays a message box in front of the specified object and with the specified text.
        /// </summary>
        /// <param name="owner">The window owner of the message box.</param>
        /// <param name="text">The text to display in the message box.</param>
        /// <returns>One of the ZooMessageBoxResult values.</returns>
        public static ZooMessageBoxResult Show(OwnerWindow owner, string text)
        {
            // Without a usable owner the plain box is shown and Initialize is skipped, so this
            // path installs no hook and does not run the one-hook-at-a-time check.
            if (null == owner || null == owner.Owner)
                return ConvertDialogResult(System.Windows.Forms.MessageBox.Show(text));
            // This must come before Initialize, which hooks only when m_owner is set; CenterWindow
            // also reads m_owner. The value stays set after the box closes.
            m_owner = owner;
            Initialize();
            return ConvertDialogResult(System.Windows.Forms.MessageBox.Show(owner.Owner, text));
        }

        /// <summary>
        /// Displays a message box in front of the specified object and with the 
        /// specified text and caption.
        /// </summary>
        /// <param name="owner">The window owner of the message box.</param>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="caption">The text to display in the title bar of the message box.</param>
        /// <returns>One of the ZooMessageBoxResult values.</returns>
        public static ZooMessageBoxResult Show(OwnerWindow owner, string text, string caption)
        {
            // Owner handling is the same as in Show(OwnerWindow, string).
            if (null == owner || null == owner.Owner)
                return ConvertDialogResult(System.Windows.Forms.MessageBox.Show(text, caption));
            m_owner = owner;
            Initialize();
            return ConvertDialogResult(System.Windows.Forms.MessageBox.Show(owner.Owner, text, caption));
        }

        /// <summary>
        /// Displays a message box in front of the specified object and with the 
        /// specified text, caption, and buttons.
        /// </summary>
        /// <param name="owner">The window owner of the message box.</param>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="caption">The text to display in the title bar of the message box.</param>
        /// <param name="buttons">One of the ZooMessageBoxButtons values that specifies which buttons to display in the message box. </param>
        /// <returns>One of the ZooMessageBoxResult values.</returns>
        public static ZooMessageBoxResult Show(OwnerWindow owner, string text, string caption, ZooMessageBoxButtons buttons)
        {
            // Owner handling is the same as in Show(OwnerWindow, string).
            if (null == owner || null == owner.Owner)
                return ConvertDialogResult(System.Windows.Forms.MessageBox.Show(text, caption, ConvertButtons(buttons)));
            m_owner = owner;
            Initialize();
            return ConvertDialogResult(System.Windows.Forms.MessageBox.Show(owner.Owner, text, caption, ConvertButtons(buttons)));
        }

        /// <summary>
        /// Displays a message box in front of the specified object and with the 
        /// specified text, caption, buttons, and icon.
        /// </summary>
        /// <param name="owner">The window owner of the message box.</param>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="caption">The text to display in the title bar of the message box.</param>
        /// <param name="buttons">One of the ZooMessageBoxButtons values that specifies which buttons to display in the message box. </param>
        /// <param name="icon">One of the ZooMessageBoxIcon values that specifies which icon to display in the message box. </param>
        /// <returns>One of the ZooMessageBoxResult values.</returns>
        public static ZooMessageBoxResult Show(OwnerWindow owner, string text, string caption, ZooMessageBoxButtons buttons, ZooMessageBoxIcon icon)
        {
            // Owner handling is the same as in Show(OwnerWindow, string).
            if (null == owner || null == owner.Owner)
                return ConvertDialogResult(System.Windows.Forms.MessageBox.Show(text, caption, ConvertButtons(buttons), ConvertIcon(icon)));
            m_owner = owner;
            Initialize();
            return ConvertDialogResult(System.Windows.Forms.MessageBox.Show(owner.Owner, text, caption, ConvertButtons(buttons), ConvertIcon(icon)));
        }

        /// <summary>
        /// Displays a message box in front of the specified object and with the 
        /// specified text, caption, buttons, icon, and default button.
        /// </summary>
        /// <param name="owner">The window owner of the message box.</param>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="caption">The text to display in the title bar of the message box.</param>
        /// <param name="buttons">One of the ZooMessageBoxButtons values that specifies which buttons to display in the message box. </param>
        /// <param name="icon">One of the ZooMessageBoxIcon values that specifies which icon to display in the message box. </param>
        /// <param name="defButton">One of the ZooMessageBoxDefaultButton values that specifies the default button for the message box. </param>
        /// <returns>One of the ZooMessageBoxResult values.</returns>
        public static ZooMessageBoxResult Show(OwnerWindow owner, string text, string caption, ZooMessageBoxButtons buttons, ZooMessageBoxIcon icon,
            ZooMessageBoxDefaultButton defButton)
        {
            // Owner handling is the same as in Show(OwnerWindow, string).
            if (null == owner || null == owner.Owner)
                return ConvertDialogResult(System.Windows.Forms.MessageBox.Show(text, caption,
                ConvertButtons(buttons), ConvertIcon(icon), ConvertDefaultButton(defButton)));
            m_owner = owner;
            Initialize();
            return ConvertDialogResult(System.Windows.Forms.MessageBox.Show(owner.Owner, text, caption, 
                ConvertButtons(buttons), ConvertIcon(icon), ConvertDefaultButton(defButton)));
        }

        /// <summary>
        /// Displays a message box in front of the specified object and with the specified text, caption, 
        /// buttons, icon, default button, and options.
        /// </summary>
        /// <param name="owner">The window owner of the message box.</param>
        /// <param name="text">The text to display in the message box.</param>
        /// <param name="caption">The text to display in the title bar of the message box.</param>
        /// <param name="buttons">One of the ZooMessageBoxButtons values that specifies which buttons to display in the message box. </param>
        /// <param name="icon">One of the ZooMessageBoxIcon values that specifies which icon to display in the message box. </param>
        /// <param name="defButton">One of the ZooMessageBoxDefaultButton values that specifies the default button for the message box. </param>
        /// <param name="options">One of the ZooMessageBoxOptions values that specifies which display and association options will be used for the message box. You may pass in 0  if you wish  no options. </param>
        /// <returns>One of the ZooMessageBoxResult values.</returns>
        public static ZooMessageBoxResult Show(OwnerWindow owner, string text, string caption, ZooMessageBoxButtons buttons, ZooMessageBoxIcon icon, ZooMessageBoxDefaultButton defButton, ZooMessageBoxOptions options)
        {
            // Owner handling is the same as in Show(OwnerWindow, string).
            if (null == owner || null == owner.Owner)
                return ConvertDialogResult(System.Windows.Forms.MessageBox.Show(text, caption,
                ConvertButtons(buttons), ConvertIcon(icon), ConvertDefaultButton(defButton), ConvertOptions(options)));
            m_owner = owner;
            Initialize();
            return ConvertDialogResult(System.Windows.Forms.MessageBox.Show(owner.Owner, text, caption, 
                ConvertButtons(buttons), ConvertIcon(icon), ConvertDefaultButton(defButton), ConvertOptions(options)));
        }
        #endregion <<< MessageBox.Show methods >>>

        #region <<< constructors >>>
        /// <summary>
        /// The delegate is created once and held in a static field. The native hook keeps only a
        /// function pointer, so the delegate must stay reachable for as long as the hook can fire.
        /// </summary>
        static ZooMessageBox()
        {
            m_hookproc = new HookProc(MessageBoxHookProc);
            m_hHook = IntPtr.Zero;
        }

        /// <summary>
        /// Another part of initializing Message Box from ZooMessageBox
        /// </summary>
        private static void Initialize()
        {
            // Only one hook may exist at a time. m_hHook is cleared only inside the hook procedure
            // once the matching message arrives, so a Show that reaches here before then throws.
            // If that message never arrives on this thread, every later Show that calls Initialize
            // throws.
            if (m_hHook != IntPtr.Zero)
                throw new NotSupportedException("multiple calls are not supported");
            // With no owner there is nothing to centre on, so no hook is installed.
            if (m_owner != null)
                m_hHook = SetWindowsHookEx(WH_CALLWNDPROCRET, m_hookproc, IntPtr.Zero, GetCurrentThreadId());
        }
        #endregion <<< constructors >>>

        #region <<< classmembers >>>
        /// <summary>
        /// Shared by every call and never cleared here, so the last owner passed to an owner
        /// overload wins.
        /// </summary>
        static OwnerWindow m_owner;
        static HookProc m_hookproc;
        static IntPtr m_hHook;
        #endregion <<< classmembers >>>

        /// <summary>
        /// Runs Message Box Hook
        /// </summary>
        /// <param name="nCode"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        private static IntPtr MessageBoxHookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // Negative codes must be passed on to the next hook without being processed.
            if (nCode < 0)
                return CallNextHookEx(m_hHook, nCode, wParam, lParam);

            // lParam points at the record of a message just handled by some window on this thread.
            // That window is not necessarily the message box.
            CWPRETSTRUCT msg = (CWPRETSTRUCT)System.Runtime.InteropServices.Marshal.PtrToStructure(lParam, typeof(CWPRETSTRUCT));
            // The handle is saved before the finally block zeroes m_hHook, so the closing
            // CallNextHookEx still gets the real hook handle.
            IntPtr hook = m_hHook;

            // The first message on this thread whose id equals 5 centres its window and removes
            // the hook, so centring runs at most once per installed hook.
            if (msg.message == (int)CbtHookAction.HCBT_ACTIVATE)
            {
                // The finally block unhooks and clears m_hHook even if CenterWindow throws, so a
                // failure here doesn't block later Show calls.
                try
                {
                    CenterWindow(msg.hwnd);
                }
                finally
                {
                    UnhookWindowsHookEx(m_hHook);
                    m_hHook = IntPtr.Zero;
                }
            }
            return CallNextHookEx(hook, nCode, wParam, lParam);
        }

        /// <summary>
        /// From the Hook, centers the window
        /// </summary>
        /// <param name="hChildWnd"></param>
        private static void CenterWindow(IntPtr hChildWnd)
        {
            System.Drawing.Rectangle recChild = new System.Drawing.Rectangle(0, 0, 0, 0);
            GetWindowRect(hChildWnd, ref recChild);

            // Width and Height hold the right and bottom edges, so the left and top are subtracted
            // to get the size. For left 100, top 50, right 500, bottom 350, this gives width 400
            // and height 300.
            int width = recChild.Width - recChild.X;
            int height = recChild.Height - recChild.Y;

            System.Drawing.Rectangle recParent = new System.Drawing.Rectangle(0, 0, 0, 0);
            // m_owner and its Owner are non-null here, because Show checks Owner before assigning
            // m_owner and Initialize hooks only when m_owner is set.
            GetWindowRect(m_owner.Owner.Handle, ref recParent);

            // Find the center point and convert to screen coordinates.
            System.Drawing.Point ptCenterParent = new System.Drawing.Point(0, 0);
            // The same edge-to-size correction as above. A parent with left 0, top 0, right 1000
            // and bottom 800 has its centre at (500, 400).
            ptCenterParent.X = recParent.X + (recParent.Width - recParent.X) / 2;
            ptCenterParent.Y = recParent.Y + (recParent.Height - recParent.Y) / 2;
            // Determine the new location of the window and move it
            System.Drawing.Point ptStart = new System.Drawing.Point(0, 0);
            // Centring a 400x300 box on (500, 400) gives a top-left corner of (300, 250).
            ptStart.X = ptCenterParent.X - (width / 2);
            ptStart.Y = ptCenterParent.Y - (height / 2);
            // Negative coordinates are clamped to 0, so the box's top-left corner never goes above
            // or left of the screen origin, even when the owner sits partly off that edge.
            ptStart.X = (ptStart.X < 0) ? 0 : ptStart.X;
            ptStart.Y = (ptStart.Y < 0) ? 0 : ptStart.Y;

            // The size is passed back unchanged, so only the position moves. bRepaint is false, so
            // no repaint is requested.
            MoveWindow(hChildWnd, ptStart.X, ptStart.Y, width, height, false);
        }
    }
}
