using System.Windows.Forms;

using ZooCommon;

namespace ZooClient
{
  /// <summary>
  /// Message boxes shown over a Zoo client window, with that window's title as their caption.
  /// </summary>
  static class ZooClientUtilities
  {
    public static void MessageBoxWarning(object owner, string message)
    {
      ZooMessageBox.Show(ZooMessageBox.OwnerWindow.FromObject(owner), message, (owner as Form)?.Text, ZooMessageBoxButtons.OK, ZooMessageBoxIcon.Warning);
    }

    public static void MessageBoxInformation(object owner, string message)
    {
      ZooMessageBox.Show(ZooMessageBox.OwnerWindow.FromObject(owner), message, (owner as Form)?.Text, ZooMessageBoxButtons.OK, ZooMessageBoxIcon.Information);
    }
  }
}
