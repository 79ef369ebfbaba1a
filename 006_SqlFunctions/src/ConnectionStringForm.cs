/*
 * Shows a "Connection String" dialog with a PasswordPropertyGrid filling the window above OK,
 * Cancel and Test Connection buttons. OK and Cancel set DialogResult and close the form. Test
 * Connection is shown only when the constructor gets isConfig true, and it calls
 * testConnectionHandler when one is set.
 */
namespace SqlFunctions {
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;

  internal class ConnectionStringForm : Form {
    private EventHandler testConnectionHandler;
    private Button buttonOk;
    private Button buttonCancel;
    private Button buttonTest;
    private PasswordPropertyGrid wndConnectionString;

    public ConnectionStringForm() : this(false) {
    }

    private IContainer components = null;
    public ConnectionStringForm(bool isConfig) {
      InitializeComponent();
      // The parameterless constructor passes false, so that dialog keeps Test Connection hidden.
      buttonTest.Visible = isConfig;
    }

    private void buttonOk_Click(object sender, EventArgs e) {
      DialogResult = System.Windows.Forms.DialogResult.OK;
      Close();
    }

    private void buttonTest_Click(object sender, EventArgs e) {
      bool flag = testConnectionHandler == null;
      if (!flag) {
        testConnectionHandler(this, e);
      }
    }

    private void buttonCancel_Click(object sender, EventArgs e) {
      DialogResult = System.Windows.Forms.DialogResult.Cancel;
      Close();
    }

    protected override void Dispose(bool disposing) {
      bool flag = !disposing || components == null;
      if (!flag) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      buttonOk = new Button();
      buttonCancel = new Button();
      buttonTest = new Button();
      wndConnectionString = new PasswordPropertyGrid();
      SuspendLayout();
      buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      buttonOk.Location = new System.Drawing.Point(194, 365);
      buttonOk.Name = "buttonOk";
      buttonOk.Size = new System.Drawing.Size(75, 23);
      buttonOk.TabIndex = 0;
      buttonOk.Text = "OK";
      buttonOk.UseVisualStyleBackColor = true;
      buttonOk.Click += new EventHandler(buttonOk_Click);
      buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      buttonCancel.Location = new System.Drawing.Point(275, 365);
      buttonCancel.Name = "buttonCancel";
      buttonCancel.Size = new System.Drawing.Size(75, 23);
      buttonCancel.TabIndex = 0;
      buttonCancel.Text = "Cancel";
      buttonCancel.UseVisualStyleBackColor = true;
      buttonCancel.Click += new EventHandler(buttonCancel_Click);
      buttonTest.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
      buttonTest.Location = new System.Drawing.Point(12, 365);
      buttonTest.Name = "buttonTest";
      buttonTest.Size = new System.Drawing.Size(100, 23);
      buttonTest.TabIndex = 0;
      buttonTest.Text = "Test Connection";
      buttonTest.UseVisualStyleBackColor = true;
      buttonTest.Click += new EventHandler(buttonTest_Click);
      wndConnectionString.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      wndConnectionString.Location = new System.Drawing.Point(12, 12);
      wndConnectionString.Name = "wndConnectionString";
      wndConnectionString.Size = new System.Drawing.Size(338, 347);
      wndConnectionString.TabIndex = 1;
      AcceptButton = buttonOk;
      AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
      AutoScaleMode = AutoScaleMode.Font;
      CancelButton = buttonCancel;
      ClientSize = new System.Drawing.Size(362, 396);
      this.Controls.Add(wndConnectionString);
      this.Controls.Add(buttonCancel);
      this.Controls.Add(buttonOk);
      this.Controls.Add(buttonTest);
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "frmConnectionStringDlg";
      ShowIcon = false;
      ShowInTaskbar = false;
      Text = "Connection String";
      ResumeLayout(false);
    }
  }
}
