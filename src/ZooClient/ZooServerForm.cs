/*
 * A modal dialog in which the user picks how the client reaches its Zoo server: automatic
 * detection, a typed server name, or, when allowed, switching licensing mode. The caller sets
 * ProductTitle, ZooServerName, AutoDetect, ConvertLicense and AllowChangeLicensing before showing
 * it, and the Load handler copies them onto the controls. Test resolves a host, sends Echo through
 * a ClientChannel and, on a non-empty reply, stores ZooServerName and ZooHostName and sets
 * m_bTested. Outside change mode, that flag is the only way OK becomes enabled. Editing the server
 * text clears it again, so the caller reads the properties after the dialog closes.
 */
using System;
using System.Windows.Forms;

using Rhino.UI;
using ZooCommon;

namespace ZooClient
{
  /// <summary>
  /// A dialog box that is used to determine which Zoo server to use.
  /// </summary>
  public class ZooServerForm : Form
  {
    #region Private members

    /// <summary>
    /// True only after a successful echo test; textServer_TextChanged resets it.
    /// </summary>
    private bool m_bTested;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Label labelMessage;
    private System.Windows.Forms.TextBox textServer;
    private System.Windows.Forms.Button buttonTest;
    private System.Windows.Forms.Label labelInformation;
    private System.Windows.Forms.Button buttonOk;
    private System.Windows.Forms.Button buttonCancel;
    private System.Windows.Forms.HelpProvider helpProvider;
    private System.Windows.Forms.RadioButton radioAutoDetect;
    private System.Windows.Forms.RadioButton radioManualDetect;
    private System.Windows.Forms.RadioButton radioChange;

    #endregion

    #region Public properties

    /// <summary>
    /// Gets or sets the name of the product being licensed.
    /// </summary>
    public string ProductTitle { get; set; }

    /// <summary>
    /// Gets or sets the name of the Zoo server or null.
    /// </summary>
    public string ZooServerName { get; set; }

    /// <summary>
    /// Gets or sets the value that indicates whether the server should be
    /// detected automatically or not.
    /// </summary>
    public bool AutoDetect { get; set; }

    /// <summary>
    /// Gets or sets the host name of the Zoo server or null.
    /// </summary>
    public String ZooHostName { get; set; }

    /// <summary>
    /// Gets or sets the value that indicates that Zoo is going to be used
    /// because a License Network Node is being converted to Stand-Alone.
    /// </summary>
    public bool ConvertLicense { get; set; }

    /// <summary>
    /// Gets or sets the value that indicates that the user may change
    /// licensing mode.
    /// </summary>
    public bool AllowChangeLicensing { get; set; }

    /// <summary>
    /// Gets or sets the value that indicates if the user wants to change
    /// licensing mode.
    /// </summary>
    public bool ChangeLicensing { get; set; }

    #endregion

    #region Constructor

    /// <summary>
    /// Constructor.
    /// </summary>
    public ZooServerForm()
      : base()
    {
      InitializeComponent();

      return;
    }

    #endregion

    #region Event handlers

    private void ZooServerForm_Load(object sender, System.EventArgs e)
    {
      Localization.LocalizeForm(this);

      helpProvider.SetShowHelp(radioAutoDetect, true);
      helpProvider.SetHelpString(radioAutoDetect,
        Localization.LocalizeString("Click here if you want to detect the Zoo server automatically.", 74));
      helpProvider.SetShowHelp(radioManualDetect, true);
      helpProvider.SetHelpString(radioManualDetect,
        Localization.LocalizeString("Click here if you want to specify the Zoo server.", 75));
      helpProvider.SetShowHelp(radioChange, true);
      helpProvider.SetHelpString(radioChange,
        Localization.LocalizeString("Click here if you do not have a Zoo server.", 188));
      helpProvider.SetShowHelp(textServer, true);
      helpProvider.SetHelpString(textServer,
        Localization.LocalizeString("Enter the host name or IP address of the Zoo server (e.g. \"myserver\" or \"myserver.mydomain.com\").", 76));
      helpProvider.SetShowHelp(buttonTest, true);
      helpProvider.SetHelpString(buttonTest,
        Localization.LocalizeString("Test the connectivity to the Zoo server.", 77));

      // Reset on every load, so a value the caller set is discarded and the change option always
      // starts unchecked.
      this.ChangeLicensing = false;
      radioChange.Checked = this.ChangeLicensing;

      // A hidden radio cannot be checked, so the change-mode branch of buttonEnableHelper is
      // unreachable here.
      if (!this.AllowChangeLicensing)
      {
        radioChange.Visible = false;
      }

      string strText;

      // ConvertLicense chooses the caption; for example, ProductTitle "Rhino" with ConvertLicense
      // false gives "Rhino - Zoo Not Found" before translation.
      if (this.ConvertLicense)
      {
        strText = string.Format(Localization.LocalizeString("{0} - Convert License", 65), this.ProductTitle);
      }
      else
      {
        strText = string.Format(Localization.LocalizeString("{0} - Zoo Not Found", 60), this.ProductTitle);
      }
      this.Text = strText;

      string strMessage;
      if (this.ConvertLicense)
      {
        strMessage = string.Format(Localization.LocalizeString("{0} is being converted to a Network Node.", 66), this.ProductTitle);
      }
      else
      {
        strMessage = string.Format(Localization.LocalizeString("{0} is installed as a Network Node.", 61), this.ProductTitle);
      }
      this.labelMessage.Text = strMessage;

      // Checking a radio fires its CheckedChanged, which runs radioDetectHelper and sets
      // AutoDetect back from radioAutoDetect and enables or disables textServer.
      if (this.AutoDetect)
      {
        this.radioAutoDetect.Checked = true;
      }
      else
      {
        this.radioManualDetect.Checked = true;
      }

      // When this changes the text it fires textServer_TextChanged, which clears m_bTested and
      // ZooHostName.
      this.textServer.Text = this.ZooServerName;

      // Called explicitly because the assignments above raise no event when the value is
      // unchanged, for example an empty server name into an empty box.
      this.buttonEnableHelper();

      this.ActiveControl = textServer;
    }

    /// <summary>
    /// Any edit invalidates an earlier test, so OK stays disabled until Test succeeds again for the
    /// new text.
    /// </summary>
    private void textServer_TextChanged(object sender, System.EventArgs e)
    {
      this.m_bTested = false;
      this.ZooHostName = string.Empty;
      this.buttonEnableHelper();
    }

    /// <summary>
    /// Change mode enables OK with no test and locks the server controls. Otherwise Test needs
    /// trimmed text or AutoDetect, and OK needs that plus m_bTested; for example, manual mode with
    /// "  " trims to empty and disables both.
    /// </summary>
    private void buttonEnableHelper()
    {
      if (radioChange.Checked)
      {
        textServer.Enabled = false;
        buttonTest.Enabled = false;
        buttonOk.Enabled = true;

        return;
      }

      bool bOk = false;
      bool bTest = false;
      string strText = this.textServer.Text;

      strText = strText.Trim();
      if (!string.IsNullOrEmpty(strText) || this.AutoDetect)
      {
        bTest = true;
        if (this.m_bTested)
        {
          bOk = true;
        }
      }

      this.buttonTest.Enabled = bTest;
      this.buttonOk.Enabled = bOk;

      return;
    }

    private void buttonTest_Click(object sender, System.EventArgs e)
    {
      WaitCursor waitCursor = new WaitCursor();

      string strServer = string.Empty;
      string strHost = string.Empty;

      // Auto mode ignores the text box; if no default host is found, checking the manual radio
      // switches AutoDetect off through radioDetectHelper.
      if (this.AutoDetect)
      {
        strHost = ZooClientSettings.DefaultHostName();
        if (string.IsNullOrEmpty(strHost))
        {
          waitCursor.Default();

          string strMessage = Localization.LocalizeString("Unable to detect Zoo server automatically.", 78);
          ZooClientUtilities.MessageBoxWarning(this, strMessage);

          this.radioManualDetect.Checked = true;

          return;
        }
      }
      else
      {
        strServer = this.textServer.Text;
        strServer = strServer.Trim();
        if (string.IsNullOrEmpty(strServer))
        {
          // Returns without a message; buttonEnableHelper normally keeps Test disabled for blank
          // text.
          return;
        }

        strHost = ZooClientSettings.LookupHostName(strServer);
        if (string.IsNullOrEmpty(strHost))
        {
          waitCursor.Default();

          string strMessage = string.Format(Localization.LocalizeString("Unable to find the Zoo server \"{0}\".", 79), strServer);
          ZooClientUtilities.MessageBoxWarning(this, strMessage);

          return;
        }
      }

      ClientChannel clientChannel = null;
      try
      {
        clientChannel = new ClientChannel();
        clientChannel.Create(strHost);

        string strEcho = clientChannel.Echo(strHost);

        // Disposed and nulled straight after the echo so the finally block does not dispose it
        // twice; the finally still covers a throw from Create or Echo.
        clientChannel.Dispose();
        clientChannel = null;

        if (!string.IsNullOrEmpty(strEcho))
        {
          if (this.AutoDetect)
          {
            // In auto mode no server name is stored; ZooHostName alone holds the detected host.
            this.ZooServerName = string.Empty;
          }
          else
          {
            this.ZooServerName = strServer;
          }

          this.ZooHostName = strHost;
          this.m_bTested = true;

          waitCursor.Default();

          string strTestMessage = string.Empty;
          if (this.AutoDetect)
          {
            strTestMessage = Localization.LocalizeString("Connectivity test with Zoo server successful.", 80);
          }
          else
          {
            strTestMessage = string.Format(Localization.LocalizeString("Connectivity test with the Zoo server \"{0}\" successful.", 83), strServer);
          }

          ZooClientUtilities.MessageBoxInformation(this, strTestMessage);

          // Refreshes the buttons so the newly set m_bTested enables OK.
          this.buttonEnableHelper();
        }
        else
        {
          waitCursor.Default();

          string strFailed = string.Empty;
          if (this.AutoDetect)
          {
            strFailed = Localization.LocalizeString("Connectivity test with Zoo server failed.", 81);
          }
          else
          {
            strFailed = string.Format(Localization.LocalizeString("Connectivity test with the Zoo server \"{0}\" failed.", 82), strServer);
          }

          ZooClientUtilities.MessageBoxWarning(this, strFailed);
        }
      }
      catch (ClientChannelException exception)
      {
        waitCursor.Default();

        string strErrorMessage = exception.Message;
        ZooClientUtilities.MessageBoxWarning(this, strErrorMessage);
      }
      finally
      {
        if (null != clientChannel)
        {
          clientChannel.Dispose();
        }
      }

      return;
    }

    /// <summary>
    /// Copies the change choice for the caller, then setting DialogResult closes the modal dialog.
    /// </summary>
    private void buttonOk_Click(object sender, System.EventArgs e)
    {
      this.ChangeLicensing = this.radioChange.Checked;
      this.DialogResult = DialogResult.OK;

      return;
    }

    private void buttonCancel_Click(object sender, System.EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;

      return;
    }

    /// <summary>
    /// Closing a modal form this way leaves DialogResult as Cancel.
    /// </summary>
    private void ZooServerForm_KeyPress(object sender, KeyPressEventArgs e)
    {
      if (e.KeyChar == (char)Keys.Escape)
      {
        this.Close();
      }

      return;
    }

    private void radioAutoDetect_CheckedChanged(object sender, System.EventArgs e)
    {
      this.radioDetectHelper();

      return;
    }

    private void radioManualDetect_CheckedChanged(object sender, System.EventArgs e)
    {
      this.radioDetectHelper();

      return;
    }

    private void radioChange_CheckedChanged(object sender, System.EventArgs e)
    {
      this.radioDetectHelper();

      return;
    }

    /// <summary>
    /// Runs from each radio's CheckedChanged, including the one being unchecked, so a switch calls
    /// it twice. In change mode AutoDetect is false and textServer is enabled here, but
    /// buttonEnableHelper then disables it.
    /// </summary>
    private void radioDetectHelper()
    {
      this.AutoDetect = radioAutoDetect.Checked;
      textServer.Enabled = !this.AutoDetect;

      this.buttonEnableHelper();

      return;
    }

    #endregion

    #region Dispose

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #endregion

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZooServerForm));
      this.labelMessage = new System.Windows.Forms.Label();
      this.textServer = new System.Windows.Forms.TextBox();
      this.buttonTest = new System.Windows.Forms.Button();
      this.labelInformation = new System.Windows.Forms.Label();
      this.buttonOk = new System.Windows.Forms.Button();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.helpProvider = new System.Windows.Forms.HelpProvider();
      this.radioAutoDetect = new System.Windows.Forms.RadioButton();
      this.radioManualDetect = new System.Windows.Forms.RadioButton();
      this.radioChange = new System.Windows.Forms.RadioButton();
      this.SuspendLayout();
      // 
      // labelMessage
      // 
      resources.ApplyResources(this.labelMessage, "labelMessage");
      this.labelMessage.Name = "labelMessage";
      // 
      // textServer
      // 
      resources.ApplyResources(this.textServer, "textServer");
      this.textServer.Name = "textServer";
      this.textServer.TextChanged += new System.EventHandler(this.textServer_TextChanged);
      // 
      // buttonTest
      // 
      resources.ApplyResources(this.buttonTest, "buttonTest");
      this.buttonTest.Name = "buttonTest";
      this.helpProvider.SetShowHelp(this.buttonTest, ((bool)(resources.GetObject("buttonTest.ShowHelp"))));
      this.buttonTest.UseVisualStyleBackColor = true;
      this.buttonTest.Click += new System.EventHandler(this.buttonTest_Click);
      // 
      // labelInformation
      // 
      resources.ApplyResources(this.labelInformation, "labelInformation");
      this.labelInformation.Name = "labelInformation";
      // 
      // buttonOk
      // 
      resources.ApplyResources(this.buttonOk, "buttonOk");
      this.buttonOk.Name = "buttonOk";
      this.buttonOk.UseVisualStyleBackColor = true;
      this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
      // 
      // buttonCancel
      // 
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      resources.ApplyResources(this.buttonCancel, "buttonCancel");
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
      // 
      // radioAutoDetect
      // 
      resources.ApplyResources(this.radioAutoDetect, "radioAutoDetect");
      this.radioAutoDetect.Name = "radioAutoDetect";
      this.radioAutoDetect.TabStop = true;
      this.radioAutoDetect.UseVisualStyleBackColor = true;
      this.radioAutoDetect.CheckedChanged += new System.EventHandler(this.radioAutoDetect_CheckedChanged);
      // 
      // radioManualDetect
      // 
      resources.ApplyResources(this.radioManualDetect, "radioManualDetect");
      this.radioManualDetect.Name = "radioManualDetect";
      this.radioManualDetect.TabStop = true;
      this.radioManualDetect.UseVisualStyleBackColor = true;
      this.radioManualDetect.CheckedChanged += new System.EventHandler(this.radioManualDetect_CheckedChanged);
      // 
      // radioChange
      // 
      resources.ApplyResources(this.radioChange, "radioChange");
      this.radioChange.Name = "radioChange";
      this.radioChange.TabStop = true;
      this.radioChange.UseVisualStyleBackColor = true;
      this.radioChange.CheckedChanged += new System.EventHandler(this.radioChange_CheckedChanged);
      // 
      // ZooServerForm
      // 
      this.AcceptButton = this.buttonOk;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.buttonCancel;
      this.Controls.Add(this.radioChange);
      this.Controls.Add(this.radioManualDetect);
      this.Controls.Add(this.radioAutoDetect);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOk);
      this.Controls.Add(this.labelInformation);
      this.Controls.Add(this.buttonTest);
      this.Controls.Add(this.textServer);
      this.Controls.Add(this.labelMessage);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ZooServerForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.TopMost = true;
      this.Load += new System.EventHandler(this.ZooServerForm_Load);
      this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ZooServerForm_KeyPress);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
  }
}
