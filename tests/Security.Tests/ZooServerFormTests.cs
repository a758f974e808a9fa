using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

using ZooClient;
using ZooServer;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
  /// <summary>
  /// The Zoo server dialog, shown as the host shows it, against the stand-in Zoo server's service.
  /// </summary>
  public class ZooServerFormTests
  {
    /// <summary>The caption and text of each message box, in the order they were shown.</summary>
    readonly List<string[]> m_boxes = new List<string[]>();

    ZooServerForm m_form;

    /// <summary>
    /// Shows the dialog modally and runs act once it is shown; a timer keeps and closes each message
    /// box, and the dialog is cancelled unless act closed it.
    /// </summary>
    DialogResult ShowDialog(Action act, bool autoDetect = false, string zooServerName = "")
    {
      m_form = new ZooServerForm { ProductTitle = "Security", ZooServerName = zooServerName, AutoDetect = autoDetect, AllowChangeLicensing = true };
      Exception failure = null;
      // The timer's ticks still run while a modal message box holds the UI thread in its own
      // message loop, which is how a click that shows a box gets back to the test.
      Timer timer = new Timer { Interval = 50 };
      timer.Tick += (sender, e) =>
      {
        foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != m_form).ToList())
        {
          // Reads the shown text from the box form's private msgbox_text field by reflection.
          string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
          m_boxes.Add(new[] { box.Text, text });
          box.Close();
        }
      };
      m_form.Shown += (sender, e) =>
      {
        timer.Start();
        try
        {
          act();
        }
        catch (Exception exception)
        {
          // A failed assertion is kept and thrown only after the dialog has closed and been
          // disposed, so the modal loop ends first.
          failure = exception;
        }
        if (m_form.Visible)
          m_form.Close();
      };
      DialogResult result = m_form.ShowDialog();
      timer.Dispose();
      m_form.Dispose();
      if (null != failure)
        throw failure;
      return result;
    }

    T Control<T>(string name) where T : Control => (T)m_form.Controls[name];

    void TypeServer(string text) => Control<TextBox>("textServer").Text = text;

    void Click(string name) => Control<Button>(name).PerformClick();

    bool OkEnabled => Control<Button>("buttonOk").Enabled;

    string LastBox => m_boxes.Last()[1];

    [Fact]
    public void NamedServerThatAnswersTestsSuccessfullyAndOkKeepsItsName()
    {
      using (ZooService.Open())
      {
        DialogResult result = ShowDialog(() =>
        {
          TypeServer("localhost");
          Assert.False(OkEnabled);
          Click("buttonTest");
          // Only one box is shown, and its caption starts with the ProductTitle set in ShowDialog.
          Assert.Equal(new[] { "Security - Zoo Not Found", "Connectivity test with the Zoo server \"localhost\" successful." }, m_boxes.Single());
          Assert.True(OkEnabled);
          Click("buttonOk");
        });

        Assert.Equal(DialogResult.OK, result);
        Assert.Equal("localhost", m_form.ZooServerName);
        // ZooHostName is the DNS host name that the typed name resolves to.
        Assert.Equal(Dns.GetHostEntry("localhost").HostName, m_form.ZooHostName);
        Assert.False(m_form.AutoDetect);
        Assert.False(m_form.ChangeLicensing);
      }
    }

    [Fact]
    public void NamedServerThatCantBeFoundOrReachedWarnsAndOkStaysOff()
    {
      ShowDialog(() =>
      {
        // The .invalid top-level domain is reserved and never resolves, so the name lookup fails.
        TypeServer("no-such-zoo-server.invalid");
        Click("buttonTest");
        Assert.Equal("Unable to find the Zoo server \"no-such-zoo-server.invalid\".", LastBox);
        Assert.False(OkEnabled);

        // localhost resolves, but no Zoo server listens there.
        TypeServer("localhost");
        Click("buttonTest");
        // The box's text is expected to carry the refused connection's error message.
        Assert.Contains("refused", LastBox);
        Assert.False(OkEnabled);
      });
      Assert.Equal(2, m_boxes.Count);
    }

    [Fact]
    public void AutoDetectWithNoDefaultServerWarnsAndSwitchesToNamedServer()
    {
      // With no DefaultServer value there is no server to detect.
      SetDefaultServer(null);
      ShowDialog(() =>
      {
        Click("buttonTest");
        Assert.Equal("Unable to detect Zoo server automatically.", LastBox);
        Assert.True(Control<RadioButton>("radioManualDetect").Checked);
        Assert.True(Control<TextBox>("textServer").Enabled);
        Assert.False(OkEnabled);
      }, autoDetect: true);
      // The failed detection leaves the dialog in named-server mode after it closes.
      Assert.False(m_form.AutoDetect);
    }

    [Fact]
    public void AutoDetectWithDefaultServerSucceedsAndLeavesTheNameEmpty()
    {
      SetDefaultServer("localhost");
      try
      {
        using (ZooService.Open())
        {
          DialogResult result = ShowDialog(() =>
          {
            Click("buttonTest");
            Assert.Equal("Connectivity test with Zoo server successful.", LastBox);
            Click("buttonOk");
          }, autoDetect: true, zooServerName: "old-server");

          Assert.Equal(DialogResult.OK, result);
          // Auto-detection wins over the name passed in, which comes back empty.
          Assert.Equal(string.Empty, m_form.ZooServerName);
          Assert.True(m_form.AutoDetect);
        }
      }
      finally
      {
        // The value is removed even when the test fails, so later tests find no default server.
        SetDefaultServer(null);
      }
    }

    [Fact]
    public void TestNeedsANameAndOkNeedsATestOfTheNameAsItStands()
    {
      using (ZooService.Open())
      {
        ShowDialog(() =>
        {
          // A name made only of blanks counts as no name.
          TypeServer("   ");
          Assert.False(Control<Button>("buttonTest").Enabled);
          Assert.False(OkEnabled);

          TypeServer("localhost");
          Click("buttonTest");
          Assert.True(OkEnabled);
          // Any edit after a successful test turns OK off again until the new name is tested.
          TypeServer("localhost2");
          Assert.False(OkEnabled);
          Assert.True(Control<Button>("buttonTest").Enabled);
        });
      }
    }

    [Fact]
    public void ChangeLicensingEnablesOkWithoutATest()
    {
      DialogResult result = ShowDialog(() =>
      {
        // The change-licensing choice needs no server, so the name box and Test turn off and OK
        // turns on.
        Control<RadioButton>("radioChange").Checked = true;
        Assert.False(Control<TextBox>("textServer").Enabled);
        Assert.False(Control<Button>("buttonTest").Enabled);
        Assert.True(OkEnabled);
        Click("buttonOk");
      });

      Assert.Equal(DialogResult.OK, result);
      Assert.True(m_form.ChangeLicensing);
      Assert.Empty(m_boxes);
    }

    static void SetDefaultServer(string server)
    {
      // Opens or creates the same per-user key that ZooClientSettings.DefaultHostName reads.
      // DeleteValue with false does not throw when the value is absent.
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RhinoBuildConstants.RegistryRoot + "\\Zoo"))
      {
        if (null == server)
          key.DeleteValue("DefaultServer", false);
        else
          key.SetValue("DefaultServer", server);
      }
    }
  }
}
