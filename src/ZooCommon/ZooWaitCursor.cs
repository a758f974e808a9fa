/*
 * Shows the WinForms wait cursor from construction until Dispose, which sets the cursor back to
 * the default, so a using block covers its body.
 */
using System;

namespace ZooCommon
{
    class ZooWaitCursor : IDisposable
    {
        public ZooWaitCursor()
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
        }

        public void Dispose()
        {
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }
    }
}
