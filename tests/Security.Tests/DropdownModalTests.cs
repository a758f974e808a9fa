using System.Linq;
using Eto.Forms;
using Xunit;

using Rhino.UI;
using ZooClient.EtoUI;

namespace Security.Tests
{
  public class DropdownModalTests
  {
    [Fact]
    public void GetLicenseRaisesTryAgainWithTheChosenItem()
    {
      new Application(new HostPlatform());
      DropdownModal dropdown = new DropdownModal("Choose the team whose licence you want to use.");
      dropdown.EntityList.Items.Add("Design team");
      dropdown.EntityList.Items.Add("Workshop");
      // Index 1 selects the second item, Workshop.
      dropdown.EntityList.SelectedIndex = 1;
      string chosen = null;
      dropdown.OnTryAgainButtonClicked += (sender, e) => chosen = dropdown.EntityList.SelectedValue.ToString();

      dropdown.Children.OfType<Button>().Single(button => button.Text == "Get License").PerformClick();

      Assert.Equal("Workshop", chosen);
      Assert.Equal("Choose the team whose licence you want to use.", dropdown.MessageLabel.Text);
      Assert.Equal("Other Options", dropdown.AbortButton.Text);
    }
  }
}
