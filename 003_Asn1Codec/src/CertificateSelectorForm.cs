using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;

namespace Asn1Codec {

internal sealed class CertificateSelectorForm : System.Windows.Forms.Form, CertificateLogger {

	private const string DateFormat = "dd-MMM-yyyy HH:mm:ss";

	private static IFormatProvider DateCulture = CultureInfo.InvariantCulture;

	private Certificate certData = null;
	private CertificateManager certificateStore = null;
	private MelmeTro.MirorelImpersonator impersonation = null;
	private ArrayList certs = new ArrayList();
	private ArrayList systemCertFriendlyNames = new ArrayList();
	private bool _fPrivateKey = false;
	private ResourceManager resourceManager;

	public CertificateSelectorForm() : this(false) {}

	public CertificateSelectorForm(bool forPrivateKey) : base() {

		_fPrivateKey = forPrivateKey;

		//This call is required by the Windows Form Designer.
		InitializeComponent();

		//Add any initialization after the InitializeComponent() call
		certificateStore = new CertificateManager(this, this);
		impersonation = new MelmeTro.MirorelImpersonator();

		#region "Change all assists for Private Key" 
		if (_fPrivateKey) {
			Name = "PrivateKeySelectorForm";
			Text = "Select a Private Key";

			MainTabs.TabPages.Remove(PublicKeyTab);
			MainTabs.TabPages.Remove(SshPublicKeyTab);
		}
		#endregion

		MainTabs.SelectedTab = UserStoreTab;
		certLoad(null, null);
	}

	#region " Windows Form Designer generated code "

	protected System.Windows.Forms.CheckBox ShowPasswordCheckBox;
	protected new System.Windows.Forms.Button CancelButton;
	protected System.Windows.Forms.Button OkButton;
	protected System.Windows.Forms.Button ClearButton;
	protected System.Windows.Forms.TabControl MainTabs;
	protected System.Windows.Forms.TabPage SystemStoreTab;
	protected System.Windows.Forms.TabPage UserStoreTab;
	protected System.Windows.Forms.TabPage PfxTab;
	protected System.Windows.Forms.TabPage PemTab;
	protected System.Windows.Forms.TabPage PpkTab;
	protected System.Windows.Forms.TabPage PublicKeyTab;
	protected System.Windows.Forms.TabPage SshPublicKeyTab;
	protected System.Windows.Forms.GroupBox SystemStoreGroup;
	protected System.Windows.Forms.GroupBox SystemCertificatesGroup;
	protected System.Windows.Forms.ComboBox SystemStoresBox;
	protected System.Windows.Forms.ListView SystemCertificatesList;
	protected System.Windows.Forms.ColumnHeader IssuedToHeader;
	protected System.Windows.Forms.ColumnHeader IssuedByHeader;
	protected System.Windows.Forms.ColumnHeader ExpirationDateHeader;
	protected System.Windows.Forms.GroupBox UserCertificatesGroup;
	protected System.Windows.Forms.ListView UserCertificatesList;
	protected System.Windows.Forms.ColumnHeader UserIssuedToHeader;
	protected System.Windows.Forms.ColumnHeader UserIssuedByHeader;
	protected System.Windows.Forms.ColumnHeader UserExpirationDateHeader;
	protected System.Windows.Forms.GroupBox UserStoreGroup;
	protected System.Windows.Forms.ComboBox UserStoreBox;
	protected System.Windows.Forms.GroupBox UserAccountGroup;
	protected System.Windows.Forms.GroupBox PfxCertificatesGroup;
	protected System.Windows.Forms.ListView PfxCertificatesList;
	protected System.Windows.Forms.ColumnHeader PfxIssuedToHeader;
	protected System.Windows.Forms.ColumnHeader PfxIssuedByHeader;
	protected System.Windows.Forms.ColumnHeader PfxExpirationDateHeader;
	protected System.Windows.Forms.GroupBox PfxFileGroup;
	protected System.Windows.Forms.Button PfxOpenButton;
	protected System.Windows.Forms.GroupBox PemKeyGroup;
	protected System.Windows.Forms.TextBox PemKeyBox;
	protected System.Windows.Forms.GroupBox PpkPemKeyGroup;
	protected System.Windows.Forms.TextBox PpkPemKeyBox;
	protected System.Windows.Forms.TextBox PfxFileBox;
	protected System.Windows.Forms.GroupBox PublicKeyDataGroup;
	protected System.Windows.Forms.TextBox PublicKeyDataBox;
	protected System.Windows.Forms.GroupBox PublicKeyGroup;
	protected System.Windows.Forms.Button PublicKeyOpenButton;
	protected System.Windows.Forms.Button PublicKeyBrowseButton;
	protected System.Windows.Forms.TextBox PublicKeyBox;
	protected System.Windows.Forms.OpenFileDialog FileOpenDialog;
	protected System.Windows.Forms.Label CurrentUserLabel;
	protected System.Windows.Forms.Button ChangeUserButton;
	protected System.Windows.Forms.Label PfxPasswordLabel;
	protected System.Windows.Forms.TextBox PfxPasswordBox;
	protected System.Windows.Forms.Label PfxFileLabel;
	protected System.Windows.Forms.GroupBox PemFileGroup;
	protected System.Windows.Forms.Label PemPasswordLabel;
	protected System.Windows.Forms.TextBox PemPasswordBox;
	protected System.Windows.Forms.Label PemFileLabel;
	protected System.Windows.Forms.Button PemOpenButton;
	protected System.Windows.Forms.TextBox PemFileBox;
	protected System.Windows.Forms.Button PemBrowseButton;
	protected System.Windows.Forms.GroupBox PpkFileGroup;
	protected System.Windows.Forms.Label PpkPasswordLabel;
	protected System.Windows.Forms.TextBox PpkPasswordBox;
	protected System.Windows.Forms.Label PpkFileLabel;
	protected System.Windows.Forms.Button PpkOpenButton;
	protected System.Windows.Forms.TextBox PpkFileBox;
	protected System.Windows.Forms.Button PpkBrowseButton;
	protected System.Windows.Forms.GroupBox SshKeyDataGroup;
	protected System.Windows.Forms.TextBox SshKeyDataBox;
	protected System.Windows.Forms.GroupBox SshKeyGroup;
	protected System.Windows.Forms.Button SshOpenButton;
	protected System.Windows.Forms.Button SshBrowseButton;
	protected System.Windows.Forms.TextBox SshKeyBox;

	//NOTE: The following procedure is required by the Windows Form Designer
	//It can be modified using the Windows Form Designer.
	//Do not modify it using the code editor.
	private void InitializeComponent() {
		CancelButton = new System.Windows.Forms.Button();
		OkButton = new System.Windows.Forms.Button();
		ClearButton = new System.Windows.Forms.Button();
		FileOpenDialog = new System.Windows.Forms.OpenFileDialog();
		MainTabs = new System.Windows.Forms.TabControl();
		UserStoreTab = new System.Windows.Forms.TabPage();
		UserAccountGroup = new System.Windows.Forms.GroupBox();
		CurrentUserLabel = new System.Windows.Forms.Label();
		ChangeUserButton = new System.Windows.Forms.Button();
		UserCertificatesGroup = new System.Windows.Forms.GroupBox();
		UserCertificatesList = new System.Windows.Forms.ListView();
		UserIssuedToHeader = new System.Windows.Forms.ColumnHeader();
		UserIssuedByHeader = new System.Windows.Forms.ColumnHeader();
		UserExpirationDateHeader = new System.Windows.Forms.ColumnHeader();
		UserStoreGroup = new System.Windows.Forms.GroupBox();
		UserStoreBox = new System.Windows.Forms.ComboBox();
		SystemStoreTab = new System.Windows.Forms.TabPage();
		SystemCertificatesGroup = new System.Windows.Forms.GroupBox();
		SystemCertificatesList = new System.Windows.Forms.ListView();
		IssuedToHeader = new System.Windows.Forms.ColumnHeader();
		IssuedByHeader = new System.Windows.Forms.ColumnHeader();
		ExpirationDateHeader = new System.Windows.Forms.ColumnHeader();
		SystemStoreGroup = new System.Windows.Forms.GroupBox();
		SystemStoresBox = new System.Windows.Forms.ComboBox();
		PfxTab = new System.Windows.Forms.TabPage();
		PfxCertificatesGroup = new System.Windows.Forms.GroupBox();
		PfxCertificatesList = new System.Windows.Forms.ListView();
		PfxIssuedToHeader = new System.Windows.Forms.ColumnHeader();
		PfxIssuedByHeader = new System.Windows.Forms.ColumnHeader();
		PfxExpirationDateHeader = new System.Windows.Forms.ColumnHeader();
		PfxFileGroup = new System.Windows.Forms.GroupBox();
		ShowPasswordCheckBox = new System.Windows.Forms.CheckBox();
		PfxPasswordLabel = new System.Windows.Forms.Label();
		PfxFileBox = new System.Windows.Forms.TextBox();
		PfxPasswordBox = new System.Windows.Forms.TextBox();
		PfxOpenButton = new System.Windows.Forms.Button();
		PfxFileLabel = new System.Windows.Forms.Label();
		PemTab = new System.Windows.Forms.TabPage();
		PemFileGroup = new System.Windows.Forms.GroupBox();
		PemPasswordLabel = new System.Windows.Forms.Label();
		PemPasswordBox = new System.Windows.Forms.TextBox();
		PemFileLabel = new System.Windows.Forms.Label();
		PemOpenButton = new System.Windows.Forms.Button();
		PemFileBox = new System.Windows.Forms.TextBox();
		PemBrowseButton = new System.Windows.Forms.Button();
		PemKeyGroup = new System.Windows.Forms.GroupBox();
		PemKeyBox = new System.Windows.Forms.TextBox();
		PpkTab = new System.Windows.Forms.TabPage();
		PpkFileGroup = new System.Windows.Forms.GroupBox();
		PpkPasswordLabel = new System.Windows.Forms.Label();
		PpkPasswordBox = new System.Windows.Forms.TextBox();
		PpkFileLabel = new System.Windows.Forms.Label();
		PpkOpenButton = new System.Windows.Forms.Button();
		PpkFileBox = new System.Windows.Forms.TextBox();
		PpkBrowseButton = new System.Windows.Forms.Button();
		PpkPemKeyGroup = new System.Windows.Forms.GroupBox();
		PpkPemKeyBox = new System.Windows.Forms.TextBox();
		PublicKeyTab = new System.Windows.Forms.TabPage();
		PublicKeyDataGroup = new System.Windows.Forms.GroupBox();
		PublicKeyDataBox = new System.Windows.Forms.TextBox();
		PublicKeyGroup = new System.Windows.Forms.GroupBox();
		PublicKeyOpenButton = new System.Windows.Forms.Button();
		PublicKeyBox = new System.Windows.Forms.TextBox();
		PublicKeyBrowseButton = new System.Windows.Forms.Button();
		SshPublicKeyTab = new System.Windows.Forms.TabPage();
		SshKeyDataGroup = new System.Windows.Forms.GroupBox();
		SshKeyDataBox = new System.Windows.Forms.TextBox();
		SshKeyGroup = new System.Windows.Forms.GroupBox();
		SshOpenButton = new System.Windows.Forms.Button();
		SshKeyBox = new System.Windows.Forms.TextBox();
		SshBrowseButton = new System.Windows.Forms.Button();
		MainTabs.SuspendLayout();
		UserStoreTab.SuspendLayout();
		UserAccountGroup.SuspendLayout();
		UserCertificatesGroup.SuspendLayout();
		UserStoreGroup.SuspendLayout();
		SystemStoreTab.SuspendLayout();
		SystemCertificatesGroup.SuspendLayout();
		SystemStoreGroup.SuspendLayout();
		PfxTab.SuspendLayout();
		PfxCertificatesGroup.SuspendLayout();
		PfxFileGroup.SuspendLayout();
		PemTab.SuspendLayout();
		PemFileGroup.SuspendLayout();
		PemKeyGroup.SuspendLayout();
		PpkTab.SuspendLayout();
		PpkFileGroup.SuspendLayout();
		PpkPemKeyGroup.SuspendLayout();
		PublicKeyTab.SuspendLayout();
		PublicKeyDataGroup.SuspendLayout();
		PublicKeyGroup.SuspendLayout();
		SshPublicKeyTab.SuspendLayout();
		SshKeyDataGroup.SuspendLayout();
		this.SuspendLayout();
		//
		// CancelButton
		//
		CancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		CancelButton.DialogResult = DialogResult.Cancel;
		CancelButton.Location = new Point(525, 334);
		CancelButton.Name = "CancelButton";
		CancelButton.Size = new Size(75, 23);
		CancelButton.TabIndex = 6;
		CancelButton.Text = "Cancel";
		//
		// OkButton
		//
		OkButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		OkButton.DialogResult = DialogResult.OK;
		OkButton.Location = new Point(444, 334);
		OkButton.Name = "OkButton";
		OkButton.Size = new Size(75, 23);
		OkButton.TabIndex = 5;
		OkButton.Text = "OK";
		OkButton.Enabled = false;
		//
		// ClearButton
		//
		ClearButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
		ClearButton.Location = new Point(12, 334);
		ClearButton.Name = "ClearButton";
		ClearButton.Size = new Size(75, 23);
		ClearButton.TabIndex = 6;
		ClearButton.Text = "Clear";
		ClearButton.Click += new EventHandler(clearButton_Click);
		ClearButton.Enabled = false;
		//
		// MainTabs
		//
		MainTabs.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		MainTabs.Controls.Add(SystemStoreTab);
		MainTabs.Controls.Add(UserStoreTab);
		MainTabs.Controls.Add(PfxTab);
		MainTabs.Controls.Add(PemTab);
		MainTabs.Controls.Add(PpkTab);
		MainTabs.Controls.Add(PublicKeyTab);
		MainTabs.Controls.Add(SshPublicKeyTab);
		MainTabs.Location = new Point(12, 12);
		MainTabs.Name = "MainTabs";
		MainTabs.SelectedIndex = 0;
		MainTabs.Size = new Size(588, 316);
		MainTabs.TabIndex = 7;
		MainTabs.SelectedIndexChanged += new EventHandler(certLoad);
		//
		// SystemStoreTab
		//
		SystemStoreTab.Controls.Add(SystemCertificatesGroup);
		SystemStoreTab.Controls.Add(SystemStoreGroup);
		SystemStoreTab.Location = new Point(4, 22);
		SystemStoreTab.Name = "SystemStoreTab";
		SystemStoreTab.Size = new Size(580, 290);
		SystemStoreTab.TabIndex = 0;
		SystemStoreTab.Text = "System Store";
		//
		// SystemCertificatesGroup
		//
		SystemCertificatesGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		SystemCertificatesGroup.Controls.Add(SystemCertificatesList);
		SystemCertificatesGroup.Location = new Point(3, 55);
		SystemCertificatesGroup.Name = "SystemCertificatesGroup";
		SystemCertificatesGroup.Size = new Size(574, 232);
		SystemCertificatesGroup.TabIndex = 1;
		SystemCertificatesGroup.TabStop = false;
		SystemCertificatesGroup.Text = "Certificates";
		//
		// SystemCertificatesList
		//
		SystemCertificatesList.AllowColumnReorder = true;
		SystemCertificatesList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		SystemCertificatesList.Columns.AddRange(new ColumnHeader[] { IssuedToHeader, IssuedByHeader, ExpirationDateHeader });
		SystemCertificatesList.Location = new Point(6, 19);
		SystemCertificatesList.Name = "SystemCertificatesList";
		SystemCertificatesList.MultiSelect = false;
		SystemCertificatesList.HideSelection = false;
		SystemCertificatesList.FullRowSelect = true;
		SystemCertificatesList.Size = new Size(562, 207);
		SystemCertificatesList.TabIndex = 0;
		SystemCertificatesList.View = View.Details;
		SystemCertificatesList.Click += new EventHandler(systemCertificatesList_Click);
		//
		// IssuedToHeader
		//
		IssuedToHeader.Text = "Issued To";
		IssuedToHeader.Width = 204;
		//
		// IssuedByHeader
		//
		IssuedByHeader.Text = "Issued By";
		IssuedByHeader.Width = 204;
		//
		// ExpirationDateHeader
		//
		ExpirationDateHeader.Text = "Expiration Date";
		ExpirationDateHeader.Width = 150;
		//
		// SystemStoreGroup
		//
		SystemStoreGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		SystemStoreGroup.Controls.Add(SystemStoresBox);
		SystemStoreGroup.Location = new Point(3, 3);
		SystemStoreGroup.Name = "SystemStoreGroup";
		SystemStoreGroup.Size = new Size(574, 46);
		SystemStoreGroup.TabIndex = 0;
		SystemStoreGroup.TabStop = false;
		SystemStoreGroup.Text = "Store";
		//
		// SystemStoresBox
		//
		SystemStoresBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		SystemStoresBox.Location = new Point(6, 19);
		SystemStoresBox.Name = "SystemStoresBox";
		SystemStoresBox.Size = new Size(562, 21);
		SystemStoresBox.TabIndex = 0;
		SystemStoresBox.SelectedIndexChanged += new EventHandler(systemStores_SelectedIndexChanged);
		//
		// UserStoreTab
		//
		UserStoreTab.Controls.Add(UserAccountGroup);
		UserStoreTab.Controls.Add(UserCertificatesGroup);
		UserStoreTab.Controls.Add(UserStoreGroup);
		UserStoreTab.Location = new Point(4, 22);
		UserStoreTab.Name = "UserStoreTab";
		UserStoreTab.Size = new Size(580, 290);
		UserStoreTab.TabIndex = 1;
		UserStoreTab.Text = "User Store";
		//
		// UserAccountGroup
		//
		UserAccountGroup.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		UserAccountGroup.Controls.Add(CurrentUserLabel);
		UserAccountGroup.Controls.Add(ChangeUserButton);
		UserAccountGroup.Location = new Point(329, 3);
		UserAccountGroup.Name = "UserAccountGroup";
		UserAccountGroup.Size = new Size(248, 46);
		UserAccountGroup.TabIndex = 1;
		UserAccountGroup.TabStop = false;
		UserAccountGroup.Text = "User Account";
		//
		// CurrentUserLabel
		//
		CurrentUserLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		CurrentUserLabel.Location = new Point(6, 22);
		CurrentUserLabel.Name = "CurrentUserLabel";
		CurrentUserLabel.Size = new Size(155, 18);
		CurrentUserLabel.TabIndex = 0;
		CurrentUserLabel.Text = "Current User";
		//
		// ChangeUserButton
		//
		ChangeUserButton.Location = new Point(167, 17);
		ChangeUserButton.Name = "ChangeUserButton";
		ChangeUserButton.Size = new Size(75, 23);
		ChangeUserButton.TabIndex = 1;
		ChangeUserButton.Text = "Change...";
		ChangeUserButton.Click += new EventHandler(changeUserButton_Click);
		//
		// UserCertificatesGroup
		//
		UserCertificatesGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		UserCertificatesGroup.Controls.Add(UserCertificatesList);
		UserCertificatesGroup.Location = new Point(3, 55);
		UserCertificatesGroup.Name = "UserCertificatesGroup";
		UserCertificatesGroup.Size = new Size(574, 232);
		UserCertificatesGroup.TabIndex = 2;
		UserCertificatesGroup.TabStop = false;
		UserCertificatesGroup.Text = "Certificates";
		//
		// UserCertificatesList
		//
		UserCertificatesList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		UserCertificatesList.Columns.AddRange(new ColumnHeader[] { UserIssuedToHeader, UserIssuedByHeader, UserExpirationDateHeader });
		UserCertificatesList.Location = new Point(6, 19);
		UserCertificatesList.Name = "UserCertificatesList";
		UserCertificatesList.MultiSelect = false;
		UserCertificatesList.HideSelection = false;
		UserCertificatesList.FullRowSelect = true;
		UserCertificatesList.Size = new Size(562, 207);
		UserCertificatesList.TabIndex = 0;
		UserCertificatesList.View = View.Details;
		UserCertificatesList.Click += new EventHandler(systemCertificatesList_Click);
		//
		// UserIssuedToHeader
		//
		UserIssuedToHeader.Text = "Issued To";
		UserIssuedToHeader.Width = 204;
		//
		// UserIssuedByHeader
		//
		UserIssuedByHeader.Text = "Issued By";
		UserIssuedByHeader.Width = 204;
		//
		// UserExpirationDateHeader
		//
		UserExpirationDateHeader.Text = "Expiration Date";
		UserExpirationDateHeader.Width = 150;
		//
		// UserStoreGroup
		//
		UserStoreGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		UserStoreGroup.Controls.Add(UserStoreBox);
		UserStoreGroup.Location = new Point(3, 3);
		UserStoreGroup.Name = "UserStoreGroup";
		UserStoreGroup.Size = new Size(320, 46);
		UserStoreGroup.TabIndex = 0;
		UserStoreGroup.TabStop = false;
		UserStoreGroup.Text = "Store";
		//
		// UserStoreBox
		//
		UserStoreBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		UserStoreBox.Location = new Point(6, 19);
		UserStoreBox.Name = "UserStoreBox";
		UserStoreBox.Size = new Size(308, 21);
		UserStoreBox.TabIndex = 0;
		UserStoreBox.SelectedIndexChanged += new EventHandler(userStores_SelectedIndexChanged);
		//
		// PfxTab
		//
		PfxTab.Controls.Add(PfxCertificatesGroup);
		PfxTab.Controls.Add(PfxFileGroup);
		PfxTab.Location = new Point(4, 22);
		PfxTab.Name = "PfxTab";
		PfxTab.Size = new Size(580, 290);
		PfxTab.TabIndex = 2;
		PfxTab.Text = "PFX File";
		//
		// PfxCertificatesGroup
		//
		PfxCertificatesGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		PfxCertificatesGroup.Controls.Add(PfxCertificatesList);
		PfxCertificatesGroup.Location = new Point(3, 83);
		PfxCertificatesGroup.Name = "PfxCertificatesGroup";
		PfxCertificatesGroup.Size = new Size(574, 204);
		PfxCertificatesGroup.TabIndex = 1;
		PfxCertificatesGroup.TabStop = false;
		PfxCertificatesGroup.Text = "Certificates";
		//
		// PfxCertificatesList
		//
		PfxCertificatesList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		PfxCertificatesList.Columns.AddRange(new ColumnHeader[] { PfxIssuedToHeader, PfxIssuedByHeader, PfxExpirationDateHeader });
		PfxCertificatesList.Location = new Point(6, 19);
		PfxCertificatesList.Name = "PfxCertificatesList";
		PfxCertificatesList.MultiSelect = false;
		PfxCertificatesList.HideSelection = false;
		PfxCertificatesList.FullRowSelect = true;
		PfxCertificatesList.Size = new Size(562, 179);
		PfxCertificatesList.TabIndex = 0;
		PfxCertificatesList.View = View.Details;
		PfxCertificatesList.Click += new EventHandler(systemCertificatesList_Click);
		//
		// PfxIssuedToHeader
		//
		PfxIssuedToHeader.Text = "Issued To";
		PfxIssuedToHeader.Width = 204;
		//
		// PfxIssuedByHeader
		//
		PfxIssuedByHeader.Text = "Issued By";
		PfxIssuedByHeader.Width = 204;
		//
		// PfxExpirationDateHeader
		//
		PfxExpirationDateHeader.Text = "Expiration Date";
		PfxExpirationDateHeader.Width = 150;
		//
		// PfxFileGroup
		//
		PfxFileGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		PfxFileGroup.Controls.Add(ShowPasswordCheckBox);
		PfxFileGroup.Controls.Add(PfxPasswordLabel);
		PfxFileGroup.Controls.Add(PfxFileBox);
		PfxFileGroup.Controls.Add(PfxPasswordBox);
		PfxFileGroup.Controls.Add(PfxOpenButton);
		PfxFileGroup.Controls.Add(PfxFileLabel);
		PfxFileGroup.Location = new Point(3, 3);
		PfxFileGroup.Name = "PfxFileGroup";
		PfxFileGroup.Size = new Size(574, 74);
		PfxFileGroup.TabIndex = 0;
		PfxFileGroup.TabStop = false;
		PfxFileGroup.Text = "PFX File";
		//
		// ShowPasswordCheckBox
		//
		ShowPasswordCheckBox.AutoSize = true;
		ShowPasswordCheckBox.Location = new Point(466, 49);
		ShowPasswordCheckBox.Name = "ShowPasswordCheckBox";
		ShowPasswordCheckBox.Size = new Size(102, 17);
		ShowPasswordCheckBox.TabIndex = 5;
		ShowPasswordCheckBox.Text = "Show Password";
		ShowPasswordCheckBox.UseVisualStyleBackColor = true;
		ShowPasswordCheckBox.CheckedChanged += new EventHandler(showPassword_CheckedChanged);
		//
		// PfxPasswordLabel
		//
		PfxPasswordLabel.Location = new Point(6, 50);
		PfxPasswordLabel.Name = "PfxPasswordLabel";
		PfxPasswordLabel.Size = new Size(120, 13);
		PfxPasswordLabel.TabIndex = 3;
		PfxPasswordLabel.Text = "Password (Optional):";
		//
		// PfxFileBox
		//
		PfxFileBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		PfxFileBox.Location = new Point(132, 18);
		PfxFileBox.Name = "PfxFileBox";
		PfxFileBox.Size = new Size(328, 20);
		PfxFileBox.TabIndex = 1;
		//
		// PfxPasswordBox
		//
		PfxPasswordBox.Location = new Point(132, 47);
		PfxPasswordBox.Name = "PfxPasswordBox";
		PfxPasswordBox.Size = new Size(328, 20);
		PfxPasswordBox.TabIndex = 4;
		PfxPasswordBox.UseSystemPasswordChar = true;
		//
		// PfxOpenButton
		//
		PfxOpenButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		PfxOpenButton.Location = new Point(466, 16);
		PfxOpenButton.Name = "PfxOpenButton";
		PfxOpenButton.Size = new Size(75, 23);
		PfxOpenButton.TabIndex = 2;
		PfxOpenButton.Text = "Open";
		PfxOpenButton.Click += new EventHandler(browseButton_Click);
		//
		// PfxFileLabel
		//
		PfxFileLabel.Location = new Point(6, 21);
		PfxFileLabel.Name = "PfxFileLabel";
		PfxFileLabel.Size = new Size(120, 13);
		PfxFileLabel.TabIndex = 0;
		PfxFileLabel.Text = "PFX File Location:";
		//
		// PemTab
		//
		PemTab.Controls.Add(PemFileGroup);
		PemTab.Controls.Add(PemKeyGroup);
		PemTab.Location = new Point(4, 22);
		PemTab.Name = "PemTab";
		PemTab.Size = new Size(580, 290);
		PemTab.TabIndex = 3;
		PemTab.Text = "PEM";
		//
		// PemFileGroup
		//
		PemFileGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		PemFileGroup.Controls.Add(PemPasswordLabel);
		PemFileGroup.Controls.Add(PemPasswordBox);
		PemFileGroup.Controls.Add(PemFileLabel);
		PemFileGroup.Controls.Add(PemOpenButton);
		PemFileGroup.Controls.Add(PemFileBox);
		PemFileGroup.Controls.Add(PemBrowseButton);
		PemFileGroup.Location = new Point(3, 3);
		PemFileGroup.Name = "PemFileGroup";
		PemFileGroup.Size = new Size(574, 74);
		PemFileGroup.TabIndex = 0;
		PemFileGroup.TabStop = false;
		PemFileGroup.Text = "PEM File";
		//
		// PemPasswordLabel
		//
		PemPasswordLabel.Location = new Point(6, 50);
		PemPasswordLabel.Name = "PemPasswordLabel";
		PemPasswordLabel.Size = new Size(120, 13);
		PemPasswordLabel.TabIndex = 3;
		PemPasswordLabel.Text = "Password (Optional):";
		//
		// PemPasswordBox
		//
		PemPasswordBox.Location = new Point(132, 47);
		PemPasswordBox.Name = "PemPasswordBox";
		PemPasswordBox.Size = new Size(200, 20);
		PemPasswordBox.TabIndex = 4;
		PemPasswordBox.UseSystemPasswordChar = true;
		//
		// PemFileLabel
		//
		PemFileLabel.Location = new Point(6, 21);
		PemFileLabel.Name = "PemFileLabel";
		PemFileLabel.Size = new Size(120, 13);
		PemFileLabel.TabIndex = 0;
		PemFileLabel.Text = "PEM File Location:";
		//
		// PemOpenButton
		//
		PemOpenButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		PemOpenButton.Location = new Point(493, 45);
		PemOpenButton.Name = "bPEMOpen";
		PemOpenButton.Size = new Size(75, 23);
		PemOpenButton.TabIndex = 5;
		PemOpenButton.Text = "Open";
		PemOpenButton.Click += new EventHandler(openButton_Click);
		//
		// PemFileBox
		//
		PemFileBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		PemFileBox.Location = new Point(132, 18);
		PemFileBox.Name = "PemFileBox";
		PemFileBox.Size = new Size(355, 20);
		PemFileBox.TabIndex = 1;
		//
		// PemBrowseButton
		//
		PemBrowseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		PemBrowseButton.Location = new Point(493, 16);
		PemBrowseButton.Name = "bPEMBrowse";
		PemBrowseButton.Size = new Size(75, 23);
		PemBrowseButton.TabIndex = 2;
		PemBrowseButton.Text = "Browse...";
		PemBrowseButton.Click += new EventHandler(browseButton_Click);
		//
		// PemKeyGroup
		//
		PemKeyGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		PemKeyGroup.Controls.Add(PemKeyBox);
		PemKeyGroup.Location = new Point(3, 83);
		PemKeyGroup.Name = "PemKeyGroup";
		PemKeyGroup.Size = new Size(574, 204);
		PemKeyGroup.TabIndex = 1;
		PemKeyGroup.TabStop = false;
		PemKeyGroup.Text = "PEM-Encoded Key";
		//
		// PemKeyBox
		//
		PemKeyBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		PemKeyBox.Font = new Font("Courier New", 8.25f);
		PemKeyBox.Location = new Point(6, 19);
		PemKeyBox.Multiline = true;
		PemKeyBox.Name = "PemKeyBox";
		PemKeyBox.ScrollBars = ScrollBars.Both;
		PemKeyBox.Size = new Size(562, 179);
		PemKeyBox.TabIndex = 0;
		//
		// PpkTab
		//
		PpkTab.Controls.Add(PpkFileGroup);
		PpkTab.Controls.Add(PpkPemKeyGroup);
		PpkTab.Location = new Point(4, 22);
		PpkTab.Name = "PpkTab";
		PpkTab.Size = new Size(580, 290);
		PpkTab.TabIndex = 3;
		PpkTab.Text = "PPK";
		//
		// PpkFileGroup
		//
		PpkFileGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		PpkFileGroup.Controls.Add(PpkPasswordLabel);
		PpkFileGroup.Controls.Add(PpkPasswordBox);
		PpkFileGroup.Controls.Add(PpkFileLabel);
		PpkFileGroup.Controls.Add(PpkOpenButton);
		PpkFileGroup.Controls.Add(PpkFileBox);
		PpkFileGroup.Controls.Add(PpkBrowseButton);
		PpkFileGroup.Location = new Point(3, 3);
		PpkFileGroup.Name = "PpkFileGroup";
		PpkFileGroup.Size = new Size(574, 74);
		PpkFileGroup.TabIndex = 0;
		PpkFileGroup.TabStop = false;
		PpkFileGroup.Text = "PPK File";
		//
		// PpkPasswordLabel
		//
		PpkPasswordLabel.Location = new Point(6, 50);
		PpkPasswordLabel.Name = "PpkPasswordLabel";
		PpkPasswordLabel.Size = new Size(120, 13);
		PpkPasswordLabel.TabIndex = 3;
		PpkPasswordLabel.Text = "Password (Optional):";
		//
		// PpkPasswordBox
		//
		PpkPasswordBox.Location = new Point(132, 47);
		PpkPasswordBox.Name = "PpkPasswordBox";
		PpkPasswordBox.Size = new Size(200, 20);
		PpkPasswordBox.TabIndex = 4;
		PpkPasswordBox.UseSystemPasswordChar = true;
		//
		// PpkFileLabel
		//
		PpkFileLabel.Location = new Point(6, 21);
		PpkFileLabel.Name = "PpkFileLabel";
		PpkFileLabel.Size = new Size(120, 13);
		PpkFileLabel.TabIndex = 0;
		PpkFileLabel.Text = "PPK File Location:";
		//
		// PpkOpenButton
		//
		PpkOpenButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		PpkOpenButton.Location = new Point(493, 45);
		PpkOpenButton.Name = "bPPKOpen";
		PpkOpenButton.Size = new Size(75, 23);
		PpkOpenButton.TabIndex = 5;
		PpkOpenButton.Text = "Open";
		PpkOpenButton.Click += new EventHandler(openButton_Click);
		//
		// PpkFileBox
		//
		PpkFileBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		PpkFileBox.Location = new Point(132, 18);
		PpkFileBox.Name = "PpkFileBox";
		PpkFileBox.Size = new Size(355, 20);
		PpkFileBox.TabIndex = 1;
		//
		// PpkBrowseButton
		//
		PpkBrowseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		PpkBrowseButton.Location = new Point(493, 16);
		PpkBrowseButton.Name = "bPPKBrowse";
		PpkBrowseButton.Size = new Size(75, 23);
		PpkBrowseButton.TabIndex = 2;
		PpkBrowseButton.Text = "Browse...";
		PpkBrowseButton.Click += new EventHandler(browseButton_Click);
		//
		// PpkPemKeyGroup
		//
		PpkPemKeyGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		PpkPemKeyGroup.Controls.Add(PpkPemKeyBox);
		PpkPemKeyGroup.Location = new Point(3, 83);
		PpkPemKeyGroup.Name = "PpkPemKeyGroup";
		PpkPemKeyGroup.Size = new Size(574, 204);
		PpkPemKeyGroup.TabIndex = 1;
		PpkPemKeyGroup.TabStop = false;
		PpkPemKeyGroup.Text = "PEM-Encoded Key";
		//
		// PpkPemKeyBox
		//
		PpkPemKeyBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		PpkPemKeyBox.Font = new Font("Courier New", 8.25f);
		PpkPemKeyBox.Location = new Point(6, 19);
		PpkPemKeyBox.Multiline = true;
		PpkPemKeyBox.Name = "PpkPemKeyBox";
		PpkPemKeyBox.ScrollBars = ScrollBars.Both;
		PpkPemKeyBox.Size = new Size(562, 179);
		PpkPemKeyBox.TabIndex = 0;
		//
		// PublicKeyTab
		//
		PublicKeyTab.Controls.Add(PublicKeyDataGroup);
		PublicKeyTab.Controls.Add(PublicKeyGroup);
		PublicKeyTab.Location = new Point(4, 22);
		PublicKeyTab.Name = "PublicKeyTab";
		PublicKeyTab.Size = new Size(580, 290);
		PublicKeyTab.TabIndex = 4;
		PublicKeyTab.Text = "Public Key / Certificate";
		//
		// PublicKeyDataGroup
		//
		PublicKeyDataGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		PublicKeyDataGroup.Controls.Add(PublicKeyDataBox);
		PublicKeyDataGroup.Location = new Point(3, 55);
		PublicKeyDataGroup.Name = "PublicKeyDataGroup";
		PublicKeyDataGroup.Size = new Size(574, 232);
		PublicKeyDataGroup.TabIndex = 1;
		PublicKeyDataGroup.TabStop = false;
		PublicKeyDataGroup.Text = "Public Key Data";
		//
		// PublicKeyDataBox
		//
		PublicKeyDataBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		PublicKeyDataBox.Font = new Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
		PublicKeyDataBox.Location = new Point(6, 19);
		PublicKeyDataBox.Multiline = true;
		PublicKeyDataBox.Name = "PublicKeyDataBox";
		PublicKeyDataBox.ScrollBars = ScrollBars.Both;
		PublicKeyDataBox.Size = new Size(562, 207);
		PublicKeyDataBox.TabIndex = 0;
		PublicKeyDataBox.ModifiedChanged += new EventHandler(publicKeyData_ModifiedChanged);
		//
		// PublicKeyGroup
		//
		PublicKeyGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		PublicKeyGroup.Controls.Add(PublicKeyOpenButton);
		PublicKeyGroup.Controls.Add(PublicKeyBox);
		PublicKeyGroup.Controls.Add(PublicKeyBrowseButton);
		PublicKeyGroup.Location = new Point(3, 3);
		PublicKeyGroup.Name = "PublicKeyGroup";
		PublicKeyGroup.Size = new Size(574, 46);
		PublicKeyGroup.TabIndex = 0;
		PublicKeyGroup.TabStop = false;
		PublicKeyGroup.Text = "Public Key";
		//
		// PublicKeyOpenButton
		//
		PublicKeyOpenButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		PublicKeyOpenButton.Location = new Point(493, 17);
		PublicKeyOpenButton.Name = "PublicKeyOpenButton";
		PublicKeyOpenButton.Size = new Size(75, 23);
		PublicKeyOpenButton.TabIndex = 2;
		PublicKeyOpenButton.Text = "Open";
		PublicKeyOpenButton.Click += new EventHandler(openButton_Click);
		//
		// PublicKeyBox
		//
		PublicKeyBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		PublicKeyBox.Location = new Point(6, 19);
		PublicKeyBox.Name = "PublicKeyBox";
		PublicKeyBox.Size = new Size(400, 20);
		PublicKeyBox.TabIndex = 0;
		//
		// PublicKeyBrowseButton
		//
		PublicKeyBrowseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		PublicKeyBrowseButton.Location = new Point(412, 17);
		PublicKeyBrowseButton.Name = "PublicKeyBrowseButton";
		PublicKeyBrowseButton.Size = new Size(75, 23);
		PublicKeyBrowseButton.TabIndex = 1;
		PublicKeyBrowseButton.Text = "Browse...";
		PublicKeyBrowseButton.Click += new EventHandler(browseButton_Click);
		//
		// SshPublicKeyTab
		//
		SshPublicKeyTab.Controls.Add(SshKeyGroup);
		SshPublicKeyTab.Controls.Add(SshKeyDataGroup);
		SshPublicKeyTab.Location = new Point(4, 22);
		SshPublicKeyTab.Name = "SshPublicKeyTab";
		SshPublicKeyTab.Size = new Size(580, 290);
		SshPublicKeyTab.TabIndex = 5;
		SshPublicKeyTab.Text = "SSH Public Key";
		//
		// SshKeyDataGroup
		//
		SshKeyDataGroup.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		SshKeyDataGroup.Controls.Add(SshKeyDataBox);
		SshKeyDataGroup.Location = new Point(3, 55);
		SshKeyDataGroup.Name = "SshKeyDataGroup";
		SshKeyDataGroup.Size = new Size(574, 232);
		SshKeyDataGroup.TabIndex = 1;
		SshKeyDataGroup.TabStop = false;
		SshKeyDataGroup.Text = "SSH Public Key Data";
		//
		// SshKeyDataBox
		//
		SshKeyDataBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		SshKeyDataBox.Font = new Font("Courier New", 8.25f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
		SshKeyDataBox.Location = new Point(6, 19);
		SshKeyDataBox.Multiline = true;
		SshKeyDataBox.Name = "SshKeyDataBox";
		SshKeyDataBox.ScrollBars = ScrollBars.Both;
		SshKeyDataBox.Size = new Size(562, 207);
		SshKeyDataBox.TabIndex = 0;
		SshKeyDataBox.ModifiedChanged += new EventHandler(sshKeyData_ModifiedChanged);
		//
		// SshKeyGroup
		//
		SshKeyGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		SshKeyGroup.Controls.Add(SshOpenButton);
		SshKeyGroup.Controls.Add(SshKeyBox);
		SshKeyGroup.Controls.Add(SshBrowseButton);
		SshKeyGroup.Location = new Point(3, 3);
		SshKeyGroup.Name = "SshKeyGroup";
		SshKeyGroup.Size = new Size(574, 46);
		SshKeyGroup.TabIndex = 0;
		SshKeyGroup.TabStop = false;
		SshKeyGroup.Text = "SSH Public Key";
		//
		// SshOpenButton
		//
		SshOpenButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		SshOpenButton.Location = new Point(493, 17);
		SshOpenButton.Name = "SshOpenButton";
		SshOpenButton.Size = new Size(75, 23);
		SshOpenButton.TabIndex = 2;
		SshOpenButton.Text = "Open";
		SshOpenButton.Click += new EventHandler(openButton_Click);
		//
		// SshKeyBox
		//
		SshKeyBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
		SshKeyBox.Location = new Point(6, 19);
		SshKeyBox.Name = "SshKeyBox";
		SshKeyBox.Size = new Size(400, 20);
		SshKeyBox.TabIndex = 0;
		//
		// SshBrowseButton
		//
		SshBrowseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		SshBrowseButton.Location = new Point(412, 17);
		SshBrowseButton.Name = "SshBrowseButton";
		SshBrowseButton.Size = new Size(75, 23);
		SshBrowseButton.TabIndex = 1;
		SshBrowseButton.Text = "Browse...";
		SshBrowseButton.Click += new EventHandler(browseButton_Click);
		//
		// CertificateSelectorForm
		//
		AcceptButton = OkButton;
		base.CancelButton = CancelButton;
		ClientSize = new Size(612, 369);
		this.Controls.Add(MainTabs);
		this.Controls.Add(OkButton);
		this.Controls.Add(ClearButton);
		this.Controls.Add(CancelButton);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		this.Name = "CertificateSelectorForm";
		StartPosition = FormStartPosition.CenterParent;
		this.Text = "Select a Public Key or Certificate";
		MainTabs.ResumeLayout(false);
		UserStoreTab.ResumeLayout(false);
		UserAccountGroup.ResumeLayout(false);
		UserCertificatesGroup.ResumeLayout(false);
		UserStoreGroup.ResumeLayout(false);
		SystemStoreTab.ResumeLayout(false);
		SystemCertificatesGroup.ResumeLayout(false);
		SystemStoreGroup.ResumeLayout(false);
		PfxTab.ResumeLayout(false);
		PfxCertificatesGroup.ResumeLayout(false);
		PfxFileGroup.ResumeLayout(false);
		PfxFileGroup.PerformLayout();
		PemTab.ResumeLayout(false);
		PemFileGroup.ResumeLayout(false);
		PemFileGroup.PerformLayout();
		PemKeyGroup.ResumeLayout(false);
		PemKeyGroup.PerformLayout();
		PpkTab.ResumeLayout(false);
		PpkFileGroup.ResumeLayout(false);
		PpkFileGroup.PerformLayout();
		PpkPemKeyGroup.ResumeLayout(false);
		PpkPemKeyGroup.PerformLayout();
		PublicKeyTab.ResumeLayout(false);
		PublicKeyDataGroup.ResumeLayout(false);
		PublicKeyDataGroup.PerformLayout();
		PublicKeyGroup.ResumeLayout(false);
		PublicKeyGroup.PerformLayout();
		SshPublicKeyTab.ResumeLayout(false);
		SshKeyDataGroup.ResumeLayout(false);
		SshKeyDataGroup.PerformLayout();
		SshKeyGroup.ResumeLayout(false);
		SshKeyGroup.PerformLayout();
		this.ResumeLayout(false);
	}

	#endregion

	private static string dateToString(string value) {
		DateTime date = DateTime.ParseExact(value, DateFormat, DateCulture);
		return date.ToShortDateString();
	}

	private void clearButton_Click(object sender, System.EventArgs e) {
		SystemCertificatesList.SelectedItems.Clear();
		UserCertificatesList.SelectedItems.Clear();
		PfxCertificatesList.SelectedItems.Clear();
		certData = null;
		ClearButton.Enabled = false;
	}

	private void certLoad(object sender, System.EventArgs e) {
		if (!this.DesignMode) {
			OkButton.Enabled = false;
			if (MainTabs.SelectedTab == SystemStoreTab) {
				setStoreLocation(1, SystemStoresBox);
			}
			else if (MainTabs.SelectedTab == UserStoreTab) {
				loadCurrentUser();
			}
		}
	}

	void CertificateLogger.OnItemChangedWithIndex(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int certKeyLength, int certType) {
	}

	void CertificateLogger.OnItemChanged(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey) {
		if (!_fPrivateKey || hasPrivateKey) {
			certs.Add(new Certificate(certificateStore.GetStoreType(), certificateStore.GetError(), certificateStore.GetStoreName(), certSubject));
		}
	}

	void CertificateLogger.OnNamedChanged(string name, int number, string value, int flags) {
	}

	void CertificateLogger.OnCodeChanged(int code, string description) {
	}

	void CertificateLogger.OnNameChanged(string certStore) {
		systemCertFriendlyNames.Add(certStore);
	}

	protected Certificate CurrentEntry {
		get {
			return certData;
		}
		set {
			try {
				if (value != null) {
					switch (value.GetStoreType()) {
						case 0:
							MainTabs.SelectedTab = UserStoreTab;
							break;
						case 1:
							MainTabs.SelectedTab = SystemStoreTab;
							break;
						case 2:
							MainTabs.SelectedTab = PfxTab;
							break;
						case 6:
							MainTabs.SelectedTab = PemTab;
							break;
						case 14:
							MainTabs.SelectedTab = PpkTab;
							break;
						case 8:
						case 9:
							MainTabs.SelectedTab = PublicKeyTab;
							break;
						case 10:
						case 13:
							MainTabs.SelectedTab = SshPublicKeyTab;
							break;
					}
				} else {
					MainTabs.SelectedTab = SystemStoreTab;
				}

				certLoad(null, null);

				if (value != null) {
					switch (value.GetStoreType()) {
						case 0:
							setSelectedGridItemProperties(UserCertificatesList, value);
							break;
						case 1:
							setSelectedGridItemProperties(SystemCertificatesList, value);
							break;
						case 2:
							PfxFileBox.Text = PemEncodingHelper.DecodeDefault(value.GetStore());
							PfxPasswordBox.Text = value.GetStorePassword();
							setSystemCertProperties(2, PfxFileBox.Text, PfxPasswordBox.Text);
							refreshCertGridList(PfxCertificatesList);
							setSelectedGridItemProperties(PfxCertificatesList, value);
							break;
						case 6:
							loadPemKey(value);
							break;
						case 14:
							loadPpkKey(value);
							break;
						case 8:
						case 9:
							loadPublicKeyOrCert(value);
							break;
						case 10:
						case 13:
							loadPublicKeyOrSSHPublicKey(value);
							break;
					}
				}
			} catch (Exception ex) {
				MessageBox.Show(this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}
	}

	private void loadCurrentUser() {
		string domain = Environment.UserDomainName;
		string user = Environment.UserName;
		if (domain.Length > 0) {
			CurrentUserLabel.Text = domain + "\\" + user;
		}
		else {
			CurrentUserLabel.Text = user;
		}
		setStoreLocation(0, UserStoreBox);
	}

	private void setStoreLocation(int storeType, ComboBox cboStores) {
		systemCertFriendlyNames.Clear();
		cboStores.Items.Clear();

		certificateStore.SetStoreType(storeType);

		switch (storeType) {
			case 0:
				certificateStore.EnumerateCurrentUserStores();
				break;
			case 1:
				certificateStore.EnumerateLocalMachineStores();
				break;
		}

		foreach (string curr in systemCertFriendlyNames) {
			cboStores.Items.Add(curr);
		}
		if (cboStores.Items.Count > 0) {
			cboStores.SelectedIndex = 0;
		}

		systemCertFriendlyNames.Clear();
	}

	private void setSystemCertProperties(int storeType, string storeName, string storePassword) {
		certificateStore.SetStoreType(storeType);
		certificateStore.SetStoreName(storePassword);
		certificateStore.SetStoreData(PemEncodingHelper.EncodeDefault(storeName));
	}

	private void userStores_SelectedIndexChanged(object sender, System.EventArgs e) {
		setSystemCertProperties(0, (string)((ComboBox)sender).SelectedItem, "");
		refreshCertGridList(UserCertificatesList);
	}

	private void systemStores_SelectedIndexChanged(object sender, System.EventArgs e) {
		setSystemCertProperties(1, (string)((ComboBox)sender).SelectedItem, "");
		refreshCertGridList(SystemCertificatesList);
	}

	private void refreshCertGridList(ListView certGridList) {
		certGridList.Items.Clear();
		certGridList.Focus();

		certs.Clear();

		certificateStore.SerializeCertificateChain();

		foreach (Certificate curr in certs) {
			ListViewItem createdGridItem = new ListViewItem();
			createdGridItem.Text = curr.GetSubject();
			createdGridItem.SubItems.Add(curr.GetIssuer());
			createdGridItem.SubItems.Add(dateToString(curr.GetExpirationDate()));
			createdGridItem.Tag = curr;
			certGridList.Items.Add(createdGridItem);
		}

		certs.Clear();

		if (certGridList.Items.Count > 0) {
			setSelectedGridItemProperties(certGridList, (Certificate)certGridList.Items[0].Tag);
		}
	}

	private void systemCertificatesList_Click(object sender, System.EventArgs e) {
		ListView gridList = sender as ListView;
		if (gridList != null && gridList.SelectedItems.Count > 0) {
			certData = (Certificate)gridList.SelectedItems[0].Tag;
			certificateStore.SetCertificate(certData);
			ClearButton.Enabled = OkButton.Enabled = true;
		}
	}

	private void setSelectedGridItemProperties(ListView certGridListRef, Certificate certWrapperRef) {
		certGridListRef.SelectedItems.Clear();
		certGridListRef.Focus();

		foreach (ListViewItem found in certGridListRef.Items) {
			Certificate certItem = (Certificate)found.Tag;

			if (PemEncodingHelper.EqualsIgnoreCase(certWrapperRef.GetSubject(), certItem.GetSubject())) {
				found.Selected = true;
				found.Focused = true;
				certData = certItem;
				ClearButton.Enabled = OkButton.Enabled = true;
			}
		}
	}

	private void browseButton_Click(object sender, System.EventArgs e) {
		if (sender == PfxOpenButton) {
			if (Open_PFX_File(PfxFileBox, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12")) {
				try {
					setSystemCertProperties(2, PfxFileBox.Text, PfxPasswordBox.Text);
					refreshCertGridList(PfxCertificatesList);
				} catch (Exception) {
					enterUserPasswordForPFX();
				}
			}
		}
		else if (sender == PublicKeyBrowseButton) {
			Open_PFX_File(PublicKeyBox, "Certificate Files (*.cer;*.der)|*.cer;*.der");
		}
		else if (sender == SshBrowseButton) {
			Open_PFX_File(SshKeyBox, "SSH Public Key Files (*)|*");
		}
		else if (sender == PpkBrowseButton) {
			Open_PFX_File(PpkFileBox, "PuTTY Private Key Files (*.ppk)|*.ppk");
		}
		else if (_fPrivateKey) {
			Open_PFX_File(PemFileBox, "Private Key Files (*.pem;*.priv)|*.pem;*.priv");
		}
		else {
			Open_PFX_File(PemFileBox, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv");
		}
	}

	private void enterUserPasswordForPFX() {
		PasswordPromptForm new_passwordPrompt = new PasswordPromptForm();
		bool done = false;
		do {
			try {
				if (DialogResult.OK == new_passwordPrompt.ShowDialog(this)) {
					setSystemCertProperties(2, PfxFileBox.Text, new_passwordPrompt.s);
					refreshCertGridList(PfxCertificatesList);
					done = true;
				}
				else {
					break;
				}
			} catch {
				done = false;
			}
		} while (!done);

		if (done) {
			PfxPasswordBox.Text = new_passwordPrompt.s;
		}

		new_passwordPrompt.Dispose();
	}

	private bool Open_PFX_File(TextBox pathBox, string fileTypeDescriptors) {
		FileOpenDialog.Filter = fileTypeDescriptors + "|All Files (*.*)|*.*";

		bool uploaded;
		if (FileOpenDialog.ShowDialog() == DialogResult.OK) {
			pathBox.Text = FileOpenDialog.FileName;
			uploaded = true;
		}
		else {
			uploaded = false;
		}

		return uploaded;
	}

	private void loadPemKey(Certificate value) {
		PemFileBox.Text = PemEncodingHelper.DecodeDefault(value.GetStore());
		PemPasswordBox.Text = value.GetStorePassword();
		PemKeyBox.Text = value.TT();

		string certificateData = PemEncodingHelper.DecodeDefault(value.g());
		if (certificateData.Length > 0) {
			PemKeyBox.Text = PemKeyBox.Text + "\r\n" + certificateData;
		}

		certData = value;
		ClearButton.Enabled = OkButton.Enabled = true;
	}

	private void loadPpkKey(Certificate value) {
		PpkFileBox.Text = PemEncodingHelper.DecodeDefault(value.GetStore());
		PpkPasswordBox.Text = value.GetStorePassword();
		PpkPemKeyBox.Text = value.TT();

		string certificateData = PemEncodingHelper.DecodeDefault(value.g());
		if (certificateData.Length > 0) {
			PpkPemKeyBox.Text = PpkPemKeyBox.Text + "\r\n" + certificateData;
		}

		certData = value;
		ClearButton.Enabled = OkButton.Enabled = true;
	}

	private void publicKeyData_ModifiedChanged(object sender, System.EventArgs e) {
		if (PublicKeyDataBox.Modified) {
			try {
				string keyData = PublicKeyDataBox.Text;
				if (keyData.Length == 0) {
					loadPublicKeyOrCert(null);
				}
				else {
					loadPublicKeyOrCert(new Certificate(PemEncodingHelper.EncodeDefault(keyData)));
				}
			} catch (Exception ex) {
				MessageBox.Show(this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}
	}

	private void loadPublicKeyOrCert(Certificate value) {
		if (value != null) {
			if (value.GetStoreType() == 8) {
				PublicKeyBox.Text = PemEncodingHelper.DecodeDefault(value.GetStore());
				PublicKeyDataBox.Text = PemEncodingHelper.DecodeDefault(value.g());
			}
			else {
				PublicKeyBox.Text = "";
				PublicKeyDataBox.Text = PemEncodingHelper.DecodeDefault(value.GetStore());
			}
			ClearButton.Enabled = OkButton.Enabled = true;
		}
		else {
			ClearButton.Enabled = OkButton.Enabled = false;
		}
		PublicKeyDataBox.Modified = false;
		certData = value;
	}

	private void sshKeyData_ModifiedChanged(object sender, System.EventArgs e) {
		if (SshKeyDataBox.Modified) {
			try {
				string keyData = SshKeyDataBox.Text;
				if (keyData.Length == 0) {
					loadPublicKeyOrSSHPublicKey(null);
				}
				else {
					loadPublicKeyOrSSHPublicKey(new Certificate(10, PemEncodingHelper.EncodeDefault(keyData), "", "*"));
				}
			} catch (Exception ex) {
				MessageBox.Show(this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}
	}

	private void loadPublicKeyOrSSHPublicKey(Certificate value) {
		if (value != null) {
			SshKeyDataBox.Text = PemEncodingHelper.DecodeDefault(value.g());
			ClearButton.Enabled = OkButton.Enabled = true;
		}
		else {
			ClearButton.Enabled = OkButton.Enabled = false;
		}
		SshKeyDataBox.Modified = false;
		certData = value;
	}

	private void openButton_Click(object sender, System.EventArgs e) {
		try {
			if (sender == PemOpenButton) {
				loadPemKey(new Certificate(6, PemFileBox.Text, PemPasswordBox.Text, "*"));
			}
			else if (sender == PpkOpenButton) {
				loadPpkKey(new Certificate(14, PpkFileBox.Text, PpkPasswordBox.Text, "*"));
			}
			else if (sender == PublicKeyOpenButton) {
				loadPublicKeyOrCert(new Certificate(PublicKeyBox.Text));
			}
			else if (sender == SshOpenButton) {
				loadPublicKeyOrSSHPublicKey(new Certificate(13, SshKeyBox.Text, "", "*"));
			}
		} catch (Exception ex) {
			MessageBox.Show(this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
	}

	private void changeUserButton_Click(object sender, System.EventArgs e) {
		try {
			UserChangeForm change_user = new UserChangeForm();
			change_user.BA(Resources);
			if (change_user.ShowDialog(this) == DialogResult.OK) {
				impersonation.Logon(change_user.s, change_user.W);
				loadCurrentUser();
			}
		} catch (Exception ex) {
			impersonation.Undo();
			MessageBox.Show(this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
	}

	private void showPassword_CheckedChanged(object sender, System.EventArgs e) {
		if (sender == ShowPasswordCheckBox) {
			PfxPasswordBox.UseSystemPasswordChar = !ShowPasswordCheckBox.Checked;
		}
	}

	public ResourceManager Resources {
		get {
			return resourceManager;
		}
		set {
			resourceManager = value;
		}
	}
}
}
