using System.Resources;
using System.Windows.Forms;

namespace Asn1Codec {

/// <summary>Asks for the password of a PFX file (the certificate picker's PFX tab); s is the password given.</summary>
internal sealed class PasswordPromptForm : Form {
	private TextBox passwordBox = new TextBox();
	internal string s = "";

	public PasswordPromptForm() {
		Text = "Enter Password";
		FormBorderStyle = FormBorderStyle.FixedDialog;
		ClientSize = new System.Drawing.Size(300, 70);
		passwordBox.SetBounds(10, 10, 280, 20);
		passwordBox.UseSystemPasswordChar = true;
		Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Left = 130, Top = 40 };
		Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 215, Top = 40 };
		Controls.AddRange(new Control[] { passwordBox, ok, cancel });
		AcceptButton = ok;
		CancelButton = cancel;
		ok.Click += (sender, e) => s = passwordBox.Text;
	}
}

/// <summary>Asks for the user to log on as (the certificate picker's Change User); s is the user name, W the password.</summary>
internal sealed class UserChangeForm : Form {
	private TextBox userBox = new TextBox { Name = "UserName" };
	private TextBox passwordBox = new TextBox { Name = "Password", UseSystemPasswordChar = true };
	internal string s = "";
	internal string W = "";

	public UserChangeForm() {
		Text = "Change User";
		FormBorderStyle = FormBorderStyle.FixedDialog;
		ClientSize = new System.Drawing.Size(300, 100);
		userBox.SetBounds(10, 10, 280, 20);
		passwordBox.SetBounds(10, 40, 280, 20);
		Button ok = new Button { Name = "OkButton", Text = "OK", DialogResult = DialogResult.OK, Left = 130, Top = 70 };
		Button cancel = new Button { Name = "CancelButton", Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 215, Top = 70 };
		Controls.AddRange(new Control[] { userBox, passwordBox, ok, cancel });
		AcceptButton = ok;
		CancelButton = cancel;
		ok.Click += (sender, e) => { s = userBox.Text; W = passwordBox.Text; };
	}

	/// <summary>The captions of the buttons from the picker's resources, where they hold them.</summary>
	internal void BA(ResourceManager resources) {
		if (resources == null) return;
		foreach (Control control in Controls) {
			if (control is Button) control.Text = resources.GetString(control.Name) ?? control.Text;
		}
	}
}
}
