/*
 * Username and password dialog whose two text boxes are read and written through Username and
 * Password, while IsDomainUser uses the username box's Enabled flag as its stored state. Setting
 * IsDomainUser rewrites the window title, so a title placed by SetResourceManager is replaced if
 * IsDomainUser is set afterwards. OK and Cancel are the form's accept and cancel buttons.
 */
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Resources;
using System.Windows.Forms;
using MelmeTro;

namespace MelmeTro.BeldeVio
{
partial class ListConnectors
{
	internal sealed class UserSelectorForm : System.Windows.Forms.Form
	{
		#region Designer-managed code
		#region Dialog controls
		/// <summary>
		/// A null manager leaves the designer's texts in place.
		/// </summary>
		public void SetResourceManager(System.Resources.ResourceManager RM)
		{
			if( RM != null )
			{
				this.Text  = RM.GetString("Logon_Title");
				lblUser.Text = RM.GetString("Username");
				lblPasswd.Text = RM.GetString("Password");
				this.OK.Text = RM.GetString("OK");
				this.BtnCancel.Text = RM.GetString("Cancel");
			}
		}

		private System.Windows.Forms.Label lblUser;
		private System.Windows.Forms.Label lblPasswd;
		private System.Windows.Forms.Button OK;
		private System.Windows.Forms.Button BtnCancel;
    #endregion

    public string Username
		{
			get{ return this.txtUser.Text;}
			set{ this.txtUser.Text = value;}
		}

		public string Password
		{
			get{ return this.txtPass.Text;}
			set{ this.txtPass.Text = value;}
		}

		public bool IsDomainUser
		{
			get	{ return this.txtUser.Enabled; }
			// Keeps the current username text and changes only whether it can be edited.
			set	{ SetUsername(this.txtUser.Text, value); }
		}

		private void SetUsername(string username, bool isDomain)
		{
      this.txtUser.Text = username;
      this.txtUser.Enabled = isDomain;

			// A disabled box means a fixed account, so the title quotes the username and asks only
			// for its password.
			if (this.txtUser.Enabled == false)
				this.Text = string.Format("Enter Password for \"{0}\"", this.txtUser.Text);
			else
				this.Text = "Enter Username and Password";
    }

		#region Windows Form Designer generated code
		private System.Windows.Forms.TextBox txtUser;
		private System.Windows.Forms.TextBox txtPass;

		public UserSelectorForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblUser = new System.Windows.Forms.Label();
			this.lblPasswd = new System.Windows.Forms.Label();
			this.txtUser = new System.Windows.Forms.TextBox();
			this.txtPass = new System.Windows.Forms.TextBox();
			this.OK = new System.Windows.Forms.Button();
			this.BtnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblUser
			// 
			this.lblUser.AutoSize = true;
			this.lblUser.Location = new System.Drawing.Point(12, 15);
			this.lblUser.Name = "lblUser";
			this.lblUser.Size = new System.Drawing.Size(58, 13);
			this.lblUser.TabIndex = 0;
			this.lblUser.Text = "Username:";
			// 
			// lblPasswd
			// 
			this.lblPasswd.AutoSize = true;
			this.lblPasswd.Location = new System.Drawing.Point(12, 41);
			this.lblPasswd.Name = "lblPasswd";
			this.lblPasswd.Size = new System.Drawing.Size(56, 13);
			this.lblPasswd.TabIndex = 1;
			this.lblPasswd.Text = "Password:";
			// 
			// txtUser
			// 
			this.txtUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			 | System.Windows.Forms.AnchorStyles.Right)));
			this.txtUser.Location = new System.Drawing.Point(76, 12);
			this.txtUser.Name = "txtUser";
			this.txtUser.Size = new System.Drawing.Size(226, 20);
			this.txtUser.TabIndex = 0;
			// 
			// txtPass
			// 
			this.txtPass.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			 | System.Windows.Forms.AnchorStyles.Right)));
			this.txtPass.Location = new System.Drawing.Point(76, 38);
			this.txtPass.Name = "txtPass";
			this.txtPass.PasswordChar = '*';
			this.txtPass.Size = new System.Drawing.Size(226, 20);
			this.txtPass.TabIndex = 1;
			// 
			// OK
			// 
			this.OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OK.Location = new System.Drawing.Point(146, 64);
			this.OK.Name = "OK";
			this.OK.Size = new System.Drawing.Size(75, 23);
			this.OK.TabIndex = 3;
			this.OK.Text = "OK";
			// 
			// BtnCancel
			// 
			this.BtnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.BtnCancel.Location = new System.Drawing.Point(227, 64);
			this.BtnCancel.Name = "BtnCancel";
			this.BtnCancel.Size = new System.Drawing.Size(75, 23);
			this.BtnCancel.TabIndex = 4;
			this.BtnCancel.Text = "Cancel";
			// 
			// UserSelectorForm
			// 
			this.AcceptButton = this.OK;
			this.CancelButton = this.BtnCancel;
			this.ClientSize = new System.Drawing.Size(314, 99);
			this.Controls.Add(this.BtnCancel);
			this.Controls.Add(this.OK);
			this.Controls.Add(this.txtPass);
			this.Controls.Add(this.txtUser);
			this.Controls.Add(this.lblPasswd);
			this.Controls.Add(this.lblUser);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "UserSelectorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Enter a Username and Password";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		#endregion
  }
}
}
