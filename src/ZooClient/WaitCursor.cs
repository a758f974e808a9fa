using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Forms;
using Forms = System.Windows.Forms;

namespace ZooClient
{
    /// <summary>
    /// Class used to handle wait cursor programmatically in a using block.
    ///
    /// Presumably, the block passed to the 'using' clause contains the exact block of code wait wait
    /// cursor has to be shown, but you can change that programmatically.
    ///
    /// At the beginning, wait cursor is shown. After a call to Default(), it's back to Default cursor.
    /// After the using clause finishes, default cursor is restored.
    /// </summary>
    internal class WaitCursor : IDisposable
    {
        /// <summary>
        /// Shows the wait cursor as soon as it is created; Dispose or Default puts back the default
        /// cursor.
        /// </summary>
        public WaitCursor()
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
        }

        /// <summary>
        /// Sets the current cursor to the default cursor default
        /// </summary>
        public void Default()
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Disposes of the class to make it available through the using statement
        /// </summary>
        public void Dispose()
        {
            Default();
        }
    }

}
