/*
 * Multiline text-entry dialog whose constructor puts its string argument into the editable box,
 * not a label, so the text arrives pre-filled and Value returns what the user left there. Ok and
 * Cancel close the form through their DialogResult values.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MelmeTro.BeldeVio
{
partial class ListConnectors
{
  class InputDialog : System.Windows.Forms.Form
  {
    private System.Windows.Forms.Button ok;
    private System.Windows.Forms.Button cancel;
    private System.Windows.Forms.TextBox txtValue;

    public InputDialog(string prompt)
      {
        InitializeComponent();
        this.Value = prompt;
      }

    #region Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.txtValue = new System.Windows.Forms.TextBox();
      this.ok = new System.Windows.Forms.Button();
      this.cancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
      // txtValue
      // 
	  this.txtValue.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
	  this.txtValue.Location = new System.Drawing.Point(12, 12);
	  this.txtValue.Multiline = true;
	  this.txtValue.Name = "txtValue";
	  this.txtValue.ScrollBars = System.Windows.Forms.ScrollBars.Both;
	  this.txtValue.Size = new System.Drawing.Size(518, 286);
	  this.txtValue.TabIndex = 0;
      // 
      // ok
      // 
      this.ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.ok.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.ok.Location = new System.Drawing.Point(374, 304);
      this.ok.Name = "ok";
      this.ok.Size = new System.Drawing.Size(75, 23);
      this.ok.TabIndex = 1;
      this.ok.Text = "Ok";
      // 
      // cancel
      // 
      this.cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancel.Location = new System.Drawing.Point(455, 304);
      this.cancel.Name = "cancel";
      this.cancel.Size = new System.Drawing.Size(75, 23);
      this.cancel.TabIndex = 2;
      this.cancel.Text = "Cancel";
      // 
      // InputDialog
      // 
      this.ClientSize = new System.Drawing.Size(542, 339);
      this.Controls.Add(this.cancel);
      this.Controls.Add(this.ok);
      this.Controls.Add(this.txtValue);
	  this.Name = "InputDialog";
      this.Text = "Enter Data";
			this.ResumeLayout(false);
			this.PerformLayout();
    }

    #endregion

    #region Properties
    public string Value
    {
		get { return this.txtValue.Text; }
      set { this.txtValue.Text = value; }
    }
    #endregion
  }
}
}
