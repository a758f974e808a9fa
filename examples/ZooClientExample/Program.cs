/*
 * Shows the Zoo server dialog with fixed starting settings and prints what the user left in it.
 * Then it builds a dropdown dialog of three teams and prints the chosen team when its try-again
 * button is clicked.
 */
using System;
using System.Windows.Forms;

using ZooClient;
using ZooClient.EtoUI;

namespace ZooClientExample
{
  /// <summary>
  /// The host's part: it shows the Zoo server dialog and the dropdown dialog as the host does.
  /// </summary>
  static class Program
  {
    [STAThread]
    static void Main()
    {
      // Eto needs an Application with a platform before any Eto control is built, and the dropdown
      // below depends on it.
      new Eto.Forms.Application(new Rhino.UI.HostPlatform());

      using (ZooServerForm form = new ZooServerForm())
      {
        form.ProductTitle = "Security example";
        form.ZooServerName = string.Empty;
        form.AutoDetect = false;
        form.AllowChangeLicensing = true;

        DialogResult result = form.ShowDialog();
        Console.WriteLine("Dialog result: " + result);
        Console.WriteLine("ZooServerName: " + form.ZooServerName);
        Console.WriteLine("ZooHostName: " + form.ZooHostName);
        Console.WriteLine("AutoDetect: " + form.AutoDetect);
        Console.WriteLine("ChangeLicensing: " + form.ChangeLicensing);
      }

      DropdownModal dropdown = new DropdownModal("Choose the team whose licence you want to use.");
      dropdown.EntityList.Items.Add("Design team");
      dropdown.EntityList.Items.Add("Engineering team");
      dropdown.EntityList.Items.Add("Workshop");
      dropdown.OnTryAgainButtonClicked += (sender, e) => Console.WriteLine("Chosen: " + dropdown.EntityList.SelectedValue);
      dropdown.ShowModal();
      Console.WriteLine("Dropdown closed");
    }
  }
}
