/*
 * A modal dialog lets the user pick a table-definition procedure, fill in its parameters and run
 * it behind a progress window. On load, DefineTableForm either shows the single procedure's
 * parameters directly or builds a drop-down whose selection rebuilds the parameter group box. Each
 * parameter becomes a label plus a text box or fixed-choice combo box, tagged with its label, name
 * and required flag. The create button reads those tags back, marks missing required values in
 * red, and packs the rest into a DefinitionRequest keyed by parameter name. ProgressForm then runs
 * the request on a worker thread and posts its state changes to the UI through BeginInvoke; the
 * outer dialog closes with OK only when the request reports success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Drawing;
using System.Resources;
using System.Text;
using System.Windows.Forms;

namespace SqlFunctions
{
	internal class DefineTableForm : Form
	{
		#region Constructor/Destructor
		
		public DefineTableForm()
		{
			this.InitializeComponent();

			#region Custom Code

			// One progress dialog is created here and reused for every create click.
			this.m_pSQLRequirements = new ProgressForm();
			this.m_pProcedures = new List<ProcedureInfo>();
			// Maps each procedure to the dialog height reached when its rows were first laid out,
			// so switching back to it restores that height instead of growing the dialog again.
			this.m_pParameters = new Dictionary<ProcedureInfo, int>();
			// Holds the entry controls of the parameters now shown, in display order;
			// OnCreateClick reads values only from these.
			this.m_pControls = new List<Control>();
			this.m_pSelectedProcedure = null;

			#endregion
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
					this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
		
		#region Component Designer
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

		private Label m_pProcedureDesp;
		private Panel m_pPanel;
		private Panel m_pButtonPanel;
		private Label m_pTypeLabel;
		private ComboBox m_pProcedureCombo;
		private GroupBox m_pParamGroupBox;
		private Button m_pCancelOperationButton;
		private Button m_pCreateTableButton;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_pProcedureDesp = new Label();
			this.m_pPanel = new Panel();
			this.m_pCancelOperationButton = new Button();
			this.m_pCreateTableButton = new Button();
			this.m_pButtonPanel = new Panel();
			this.m_pButtonPanel.SuspendLayout();
			this.SuspendLayout();

			// 
			// procedureDesp
			// 
			this.m_pProcedureDesp.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
						| AnchorStyles.Left)
						| AnchorStyles.Right));
			this.m_pProcedureDesp.Location = new Point(12, 9);
			this.m_pProcedureDesp.Name = "m_pProcedureDesp";
			this.m_pProcedureDesp.Size = new Size(487, 0);
			this.m_pProcedureDesp.TabIndex = 24;

			// 
			// panel
			// 
			this.m_pPanel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
						| AnchorStyles.Left)
						| AnchorStyles.Right));
			this.m_pPanel.Location = new Point(12, 23);
			this.m_pPanel.Name = "m_pPanel";
			this.m_pPanel.Size = new Size(487, 82);
			this.m_pPanel.TabIndex = 25;

			// 
			// cancelOperationButton
			// 
			this.m_pCancelOperationButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.m_pCancelOperationButton.DialogResult = DialogResult.Cancel;
			this.m_pCancelOperationButton.Location = new Point(412, 5);
			this.m_pCancelOperationButton.Name = "m_pCancelOperationButton";
			this.m_pCancelOperationButton.Size = new Size(75, 23);
			this.m_pCancelOperationButton.TabIndex = 29;
			this.m_pCancelOperationButton.Text = CancelText;
			this.m_pCancelOperationButton.UseVisualStyleBackColor = true;
			this.m_pCancelOperationButton.Click += new EventHandler(this.OnCancelClick);

			// 
			// createTableButton
			// 
			this.m_pCreateTableButton.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.m_pCreateTableButton.Location = new Point(331, 5);
			this.m_pCreateTableButton.Name = "m_pCreateTableButton";
			this.m_pCreateTableButton.Size = new Size(75, 23);
			this.m_pCreateTableButton.TabIndex = 28;
			this.m_pCreateTableButton.Text = CreateText;
			this.m_pCreateTableButton.UseVisualStyleBackColor = true;
			this.m_pCreateTableButton.Click += new EventHandler(this.OnCreateClick);

			// 
			// ButtonPanel
			// 
			this.m_pButtonPanel.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left)
						| AnchorStyles.Right)));
			this.m_pButtonPanel.Controls.Add(this.m_pCreateTableButton);
			this.m_pButtonPanel.Controls.Add(this.m_pCancelOperationButton);
			this.m_pButtonPanel.Location = new Point(12, 103);
			this.m_pButtonPanel.Name = "m_pButtonPanel";
			this.m_pButtonPanel.Size = new Size(487, 28);
			this.m_pButtonPanel.TabIndex = 30;

			// 
			// DefineTableForm
			// 
			this.AcceptButton = this.m_pCreateTableButton;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.m_pCancelOperationButton;
			this.ClientSize = new Size(511, 143);
			this.Controls.Add(this.m_pButtonPanel);
			this.Controls.Add(this.m_pPanel);
			this.Controls.Add(this.m_pProcedureDesp);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DefineTableForm";
			this.ShowIcon = false;
			this.SizeGripStyle = SizeGripStyle.Show;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = InfoTitleText;
			this.Load += new EventHandler(this.OnFormLoad);
			this.m_pButtonPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Creates the resource manager on first use; the static text fields below call this during
		/// type initialization, so it must not depend on instance state.
		/// </summary>
		static internal System.Resources.ResourceManager GetResources()
		{
			if (m_pResourceManager == null)
				m_pResourceManager = new System.Resources.ResourceManager("DefineNewTableForm", typeof(DefineTableForm).Assembly);
			return m_pResourceManager;
		}

		private void OnFormLoad(object sender, EventArgs args)
		{
			Graphics pGraphics = this.CreateGraphics();
			try
			{

				this.Width = 511;
				this.m_pProcedureDesp.Text = TitleText;

				// An empty procedure list ends loading by throwing the exception that
				// ErrorFactory.W returns.
				if (this.m_pProcedures.Count == 0)
					throw ErrorFactory.W("procedure", "No procedure to create the schema was found.", new object[0]);

				// With one procedure no selector is built, so m_pTypeLabel stays null and
				// ShowParameters places the group box near the top of the panel.
				if (this.m_pProcedures.Count == 1)
				{
					this.m_pSelectedProcedure = this.m_pProcedures[0];
					this.ShowParameters();
				}
				else if (this.m_pProcedures.Count > 1)
				{
					this.ShowProcedureSelector();
					// Setting the index raises SelectedIndexChanged, so OnProcedureChanged selects
					// the first procedure and builds its parameter rows.
					if (this.m_pProcedureCombo.Items.Count > 0)
						this.m_pProcedureCombo.SelectedIndex = 0;
				}
			}
			finally
			{
				if (pGraphics != null)
					pGraphics.Dispose();
			}
		}

		/// <summary>
		/// Builds the label and drop-down only once and adds every procedure to the drop-down,
		/// which shows each through ProcedureInfo.ToString.
		/// </summary>
		private void ShowProcedureSelector()
		{
			// add the TypeLabel

			if (this.m_pTypeLabel == null)
			{
				this.m_pTypeLabel = new Label();
				this.m_pTypeLabel.Text = SchemaTypeText;
				this.m_pPanel.Controls.Add(this.m_pTypeLabel);
			}

			this.m_pTypeLabel.Location = new Point(0, 15);
			this.m_pTypeLabel.Size = this.m_pTypeLabel.PreferredSize;
			
			// add the ComboBox

			if (this.m_pProcedureCombo == null)
			{
				this.m_pProcedureCombo = new ComboBox();
				this.m_pProcedureCombo.DropDownStyle = ComboBoxStyle.DropDownList;
				this.m_pProcedureCombo.SelectedIndexChanged += new EventHandler(this.OnProcedureChanged);
				this.m_pPanel.Controls.Add(this.m_pProcedureCombo);
			}

			// Keeps the drop-down's right edge inside the panel at its current width; the width is
			// set again below from the measured text.
			this.m_pProcedureCombo.Location = new Point(this.m_pTypeLabel.Right + 12, 12);
			if (this.m_pProcedureCombo.Right > this.m_pPanel.Width)
				this.m_pProcedureCombo.Width -= this.m_pProcedureCombo.Right - this.m_pPanel.Width;

			// populate the ComboBox

			float fLongest = 0;
			Graphics pGraphics = this.CreateGraphics();
			try
			{
				foreach (ProcedureInfo pProcedure in this.m_pProcedures)
				{
					this.m_pProcedureCombo.Items.Add(pProcedure);
					fLongest = Math.Max(fLongest, pGraphics.MeasureString(pProcedure.ToString(), this.m_pProcedureCombo.Font).Width);
				}

				// The width is the widest procedure text rounded up plus 25 pixels; e.g. a widest
				// text of 140.3 gives 141 + 25 = 166.
				this.m_pProcedureCombo.Width = (int)Math.Ceiling(fLongest) + 25;
			}
			finally
			{
				if (pGraphics != null)
					pGraphics.Dispose();
			}
		}

		/// <summary>
		/// Rebuilds the parameter group box for m_pSelectedProcedure and resizes the dialog;
		/// m_pSelectedProcedure must be set before this is called.
		/// </summary>
		private void ShowParameters()
		{
			// keep the global variable
			ProcedureInfo pProcedure = this.m_pSelectedProcedure;

			try
			{
				this.SuspendLayout();

				#region Add/Reset the Group Box

				// The group box is created once; later calls clear its children so rows from the
				// previous procedure disappear.
				if (this.m_pParamGroupBox == null)
				{
					this.m_pParamGroupBox = new GroupBox();
					this.m_pParamGroupBox.Text = ParameterText;
					this.m_pParamGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
					this.m_pPanel.Controls.Add(this.m_pParamGroupBox);

				}
				else
				{
					// remove all child controls from the GroupBox
					this.m_pParamGroupBox.Controls.Clear();
				}

				// clear the entry references
				this.m_pControls.Clear();

				#endregion

				#region Compute and Adjust the size and location of the Group Box

				// The group box sits 12 pixels under the type label, or at 12 when there is none,
				// and fills the panel less a 12 pixel bottom margin; with the panel at its
				// designed 82 pixels and no label that is 82 - 12 - 12 = 58.
				int nGroupBoxTop = (this.m_pTypeLabel == null ? 0 : this.m_pTypeLabel.Bottom) + 12;
				int nGroupBoxHeight = this.m_pPanel.Height - nGroupBoxTop - 12;

				this.m_pParamGroupBox.Location = new Point(0, nGroupBoxTop);
				this.m_pParamGroupBox.Size = new Size(this.m_pPanel.Width, nGroupBoxHeight);
				// Kept hidden while rows are added and made visible again once the dialog height
				// is set.
				this.m_pParamGroupBox.Visible = false;

				#endregion

				#region Add the Labels and the controls associated with the labels

				// nTop runs down the group box: each AddParameterEntry call moves it to the bottom
				// of the row it adds, and 3 pixels separate rows.
				int nTop = 15;
				int nParamCount = pProcedure.ParameterCount();
				for (int nParamIndex = 0; nParamIndex < nParamCount; nParamIndex++)
				{
					// The parameter's type string is passed as the hover hint of its entry.
					this.AddParameterEntry(ref nTop,
						pProcedure.ParameterName(nParamIndex),
						pProcedure.ParameterOptions(nParamIndex),
						pProcedure.ParameterValue(nParamIndex),
						pProcedure.ParameterType(nParamIndex),
						pProcedure.IsParameterRequired(nParamIndex));

					nTop += 3;
				}

				#endregion

				#region Adjust the Width and Height of this Dialog

				// On a procedure's first showing the dialog grows by the rows' height plus 12
				// minus the group box's current height; e.g. rows ending at nTop 100 in a 58 pixel
				// box add 100 + 12 - 58 = 54 pixels. The panel and group box are anchored on all
				// sides, so they grow with the dialog.
				if (!this.m_pParameters.ContainsKey(pProcedure))
				{
					// new added procedure
					this.Height += nTop + 12 - this.m_pParamGroupBox.Height;
					this.m_pParameters.Add(pProcedure, this.Height);
				}
				else
				{
					// procedure existed in the dictionary
					this.Height = this.m_pParameters[pProcedure];
				}

				#endregion

				this.m_pParamGroupBox.Visible = true;
			}
			finally
			{
				this.ResumeLayout();
			}
		}

		/// <summary>
		/// Adds one row: a label, below it a drop-down of fixed choices or a text box, and a red
		/// star when required. top comes in as the row's start and leaves as the entry's bottom.
		/// </summary>
		private void AddParameterEntry(ref int top, string paraName, string[] paraValues, string defVal, string rtooltip, bool required)
		{
			#region Add the Label

			Label paraLabel = new Label();
			paraLabel.AutoSize = true;
			// SplitWords turns a name such as "TableName" into "Table Name".
			paraLabel.Text = String.Format("{0}:", ProcedureInfo.SplitWords(paraName));

			this.m_pParamGroupBox.Controls.Add(paraLabel);
			// The label is placed before top is read from its Bottom, so the entry starts 3 pixels
			// below it; e.g. top 15 with a 13 pixel label puts the label at 18 and the entry at
			// 34.
			paraLabel.Location = new Point(12, top + 3); // locationY + 3 for aligning

			// this will top the top for the paramterEntry - which is defined right below
			top = paraLabel.Bottom + 3;

			#endregion

			#region Add the ParameterEntry

			// Whichever entry is built gets its Tag set below to { label, name, required };
			// OnCreateClick skips any control whose Tag is not a three-element array in that
			// order.
			Control parameterEntry = null;

			// A non-empty option list gives a pick-from-list drop-down, so only listed values can
			// be chosen; a null or empty list gives a free text box.
			if (paraValues != null && paraValues.Length > 0)
			{
				// Values are specified. so create an ComboBox and add them as selection list

				TooltipComboBox comboBox = new TooltipComboBox();

				// populate the Select list
				float fLongest = 0;
				System.Drawing.Graphics gcGraphics = this.CreateGraphics();
				try
				{
					foreach (string paraValue in paraValues)
					{
						fLongest = Math.Max(fLongest, gcGraphics.MeasureString(paraValue, comboBox.Font).Width);
						comboBox.Items.Add(paraValue);
					}

					// Sized to the widest option measured in the combo's own font, rounded up,
					// plus 25 pixels.
					comboBox.Width = (int)Math.Ceiling(fLongest) + 25;
				}
				finally
				{
					if (gcGraphics != null)
					{
						gcGraphics.Dispose();
					}
				}

				// A default that is not among the items leaves the drop-down with no selection.
				if (!String.IsNullOrEmpty(defVal))
				{
					// default value is specified. so set it.
					comboBox.SelectedItem = defVal;
				}

				if (!String.IsNullOrEmpty(rtooltip))
				{
					// tool tip is specified. so set it.
					comboBox.Hint(rtooltip);
				}

				parameterEntry = comboBox;

				this.m_pParamGroupBox.Controls.Add(comboBox);
				this.m_pControls.Add(comboBox);
			}
			else
			{
				// Values are not specified. so create an TextBox
				TooltipTextBox textBox = new TooltipTextBox();

				if (!String.IsNullOrEmpty(defVal))
				{
					// default value is specified. so set it.
					textBox.Text = defVal;
				}

				if (!String.IsNullOrEmpty(rtooltip))
				{
					// tool tip is specified. so set it.
					textBox.Hint(rtooltip);
				}

				parameterEntry = textBox;

				this.m_pParamGroupBox.Controls.Add(textBox);
				this.m_pControls.Add(textBox);

				// set the textbox width
				textBox.Width = this.m_pParamGroupBox.Width - 12 - 12 - 15; // width of GB - start position - end positoin - star width
			}

			// set the location
			parameterEntry.Location = new Point(12, top);

			// set the tag after all configuration is done
			parameterEntry.Tag = new object[] { paraLabel, paraName, required };

			#endregion

			#region Add Star

			// put * sign if required
			int rightmost = parameterEntry.Right;
			// Both edges are read before the star is added, so the star does not change where the
			// next row starts.
			int bottommost = parameterEntry.Bottom;

			// The star sits just right of the entry, 5 pixels below the row top; an entry with no
			// right edge gets no star.
			if (required && rightmost > 0)
			{
				// add a star after the entry
				Label labelStar = new Label();
				labelStar.AutoSize = true;
				labelStar.Text = "*";
				labelStar.ForeColor = Color.Red;

				this.m_pParamGroupBox.Controls.Add(labelStar);
				labelStar.Location = new Point(rightmost, top + 5);
			}

			#endregion

			// update top to the bottommost bound
			if (bottommost > 0)
				top = bottommost;
		}

		/// <summary>
		/// Each selection change rebuilds the parameter rows for the chosen procedure.
		/// </summary>
		private void OnProcedureChanged(object sender, EventArgs args)
		{
			this.m_pSelectedProcedure = this.m_pProcedureCombo.SelectedItem as ProcedureInfo;
			this.ShowParameters();
		}

		/// <summary>
		/// Validates and collects every shown parameter, then runs the request in the progress
		/// dialog; this dialog stays open unless that dialog returns OK and the request reports
		/// success.
		/// </summary>
		private void OnCreateClick(object sender, EventArgs args)
		{
			if (this.m_pSelectedProcedure == null)
			{
				this.ShowError(ErrorProcRequiredText);
				return;
			}

			// Keys are parameter names; two rows with the same name make Add throw
			// ArgumentException.
			Dictionary<string, string> paramValue = new Dictionary<string, string>();
			bool bErrorFound = false;
			foreach (Control control in this.m_pControls)
			{
				object[] tag = control.Tag as object[];
				Label paraLabel = null;
				string paraName = "";
				string paraValue = "";
				bool required = false;
				if (tag != null && tag.Length == 3)
				{
					paraLabel = tag[0] as Label;
					paraName = tag[1] as string;
					required = (bool)tag[2];
				}
				else
				{
					continue;
				}

				if (control is TextBox)
				{
					paraValue = ((TextBox)control).Text;
				}
				else if (control is ComboBox)
				{
					// With nothing selected SelectedItem is null, which counts as empty for a
					// required parameter and is stored as null otherwise.
					paraValue = ((ComboBox)control).SelectedItem as string;
				}

				// A missing required value turns its label red and is left out of the dictionary,
				// while a filled one resets the label colour, so a second click clears earlier
				// marks. The loop carries on so every missing value is marked in one pass.
				if (required && String.IsNullOrEmpty(paraValue))
				{
					bErrorFound = true;
					if (paraLabel != null)
					{
						paraLabel.ForeColor = Color.Red;
					}
				}
				else
				{
					if (paraLabel != null)
					{
						paraLabel.ForeColor = SystemColors.ControlText;
					}
					paramValue.Add(paraName, paraValue);
				}
			}

			if (bErrorFound)
			{
				this.ShowError(ErrorParameterRequiredText);
				return;
			}

			// The procedure's Name, not its spaced display text, becomes the request's schema
			// type.
			DefinitionRequest pRequirements = new DefinitionRequest(this.m_pSelectedProcedure.Name(), paramValue);
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				// Blocks until the progress dialog closes; it returns OK when its button is
				// clicked after the worker has finished.
				if (this.m_pSQLRequirements.RunDialog(pRequirements) == DialogResult.OK)
				{
					if (pRequirements.Succeeded())
					{
						this.DialogResult = DialogResult.OK;
						this.Close();
					}
				}
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private void OnCancelClick(object sender, EventArgs args)
		{
			this.Close();
		}

		private void ShowError(string text)
		{
			MessageBox.Show(
				this,
				text,
				ErrorTitleText,
				MessageBoxButtons.OK,
				MessageBoxIcon.Error);
		}

		#endregion

		#region Respurce strings

		/// <summary>
		/// Shared by all instances and filled by GetResources on its first call.
		/// </summary>
		private static System.Resources.ResourceManager m_pResourceManager;

		/// <summary>
		/// Static fields initialize in textual order, so these keys must stay above the text fields
		/// that look them up.
		/// </summary>
		private static string TitleKey = "TXT_TITLE.Text";
		private static string SchemaTypeKey = "TXT_SCHEMA_TYPE.Text";
		private static string ParameterKey = "TXT_PARAMETER.Text";
		private static string InfoTitleKey = "INFO_TITLE.Text";
		private static string InfoSuccessKey = "INFO_SUCCESS.Text";
		private static string InfoSuccessSchemaAtKey = "INFO_SUCCESS_SCHEMA_AT.Text";
		private static string ErrorTitleKey = "ERR_TITLE.Text";
		private static string ErrorProcRequiredKey = "ERR_PROC_REQUIRED.Text";
		private static string ErrorParameterRequiredKey = "ERR_PARAMETER_REQUIRED.Text";
		private static string CancelKey = "btCancel.Text";
		private static string CreateKey = "btCreate.Text";

		/// <summary>
		/// Each text is looked up once when the type initializes; a key the resources lack yields
		/// null.
		/// </summary>
		private static string TitleText = GetResources().GetString(TitleKey);
		private static string SchemaTypeText = GetResources().GetString(SchemaTypeKey);
		private static string ParameterText = GetResources().GetString(ParameterKey);
		private static string InfoTitleText = GetResources().GetString(InfoTitleKey);
		private static string InfoSuccessText = GetResources().GetString(InfoSuccessKey);
		private static string InfoSuccessSchemaAtText = GetResources().GetString(InfoSuccessSchemaAtKey);
		private static string ErrorTitleText = GetResources().GetString(ErrorTitleKey);
		private static string ErrorProcRequiredText = GetResources().GetString(ErrorProcRequiredKey);
		private static string ErrorParameterRequiredText = GetResources().GetString(ErrorParameterRequiredKey);
		private static string CancelText = GetResources().GetString(CancelKey);
		private static string CreateText = GetResources().GetString(CreateKey);
		#endregion

		#region Definition of TooltipTextBox

		/// <summary>
		/// A text box that shows its hint string in a tooltip while the mouse is over it; with no
		/// hint set it shows nothing.
		/// </summary>
		private sealed class TooltipTextBox : TextBox
		{
			#region Instance Variables

			private string m_strToolTip;
			private ToolTip m_pToolTip;

			#endregion

			#region Constructor

			public TooltipTextBox()
			{
				this.m_pToolTip = new ToolTip();
			}
			#endregion

			#region Results


			public void Hint(string tooltip)
			{
				this.m_strToolTip = tooltip;
			}

			protected override void OnMouseEnter(EventArgs e)
			{
				if (!String.IsNullOrEmpty(this.m_strToolTip))
					this.m_pToolTip.Show(this.m_strToolTip, this);

				base.OnMouseEnter(e);
			}

			protected override void OnMouseLeave(EventArgs e)
			{
				if (!String.IsNullOrEmpty(this.m_strToolTip))
					this.m_pToolTip.Hide(this);

				base.OnMouseLeave(e);
			}

			#endregion
		}
		#endregion

		#region Definition of TooltipComboBox

		/// <summary>
		/// The same hover hint as TooltipTextBox, on a combo box fixed to the pick-from-list style.
		/// </summary>
		private sealed class TooltipComboBox : ComboBox
		{
			#region Constructor

			public TooltipComboBox()
			{
				this.DropDownStyle = ComboBoxStyle.DropDownList;
				this.m_pToolTip = new ToolTip();
			}

			#endregion

			#region Instance Variables

			private string m_strToolTip;
			private ToolTip m_pToolTip;

			#endregion

			#region Internal APIs

			public void Hint(string tooltip)
			{
				this.m_strToolTip = tooltip;
			}

			protected override void OnMouseEnter(EventArgs e)
			{
				if (!String.IsNullOrEmpty(this.m_strToolTip))
					this.m_pToolTip.Show(this.m_strToolTip, this);

				base.OnMouseEnter(e);
			}

			protected override void OnMouseLeave(EventArgs e)
			{
				if (!String.IsNullOrEmpty(this.m_strToolTip))
					this.m_pToolTip.Hide(this);

				base.OnMouseLeave(e);
			}

			#endregion
		}
		#endregion

		#region Definition of ProgressForm

		/// <summary>
		/// A modal progress box: loading it starts a worker thread for the request, state changes
		/// made on that thread are posted to the UI with BeginInvoke, and its single button acts as
		/// Cancel while running and as Finish or Close afterwards.
		/// </summary>
		private sealed class ProgressForm : Form
		{
			#region Constants

			/// <summary>
			/// m_nState holds one of these values; OnButtonClick and UpdateState both switch on it.
			/// </summary>
			private const int State_Ready = 0;
			private const int State_Running = 1;
			private const int State_Canceling = 2;
			private const int State_Succeeded = 3;
			private const int State_Failed = 4;

			private static string RunningMessage = "Connecting and getting table information from the server. Please wait ...";
			private static string SucceededMessage = "The new table was defined successfully.";
			private static string CancelingMessage = "The operation to define the new table was canceled. Please wait ...";
			/// <summary>
			/// The ready state shows the same text as the running state.
			/// </summary>
			private static string ReadyMessage = RunningMessage;
			private static string UnknownErrorMessage = "Unknown error happened during the process to define the new table.";

			#endregion

			#region Instance Variables

			private int m_nState;

			private SplitContainer m_pSplitter;
			private Label m_pLabel;
			private Button m_pButton;

			private Thread m_pThread;
			private DefinitionRequest m_pRequirements;
			private string m_strErrMessage;

			private EventHandler<DefinitionRequest> m_pOperationHandler;
			/// <summary>
			/// Guards state changes between the worker thread and Cancel on the UI thread; it is
			/// also passed as the sender to the operation handler.
			/// </summary>
			private object m_pSyncObject = new object();

			#endregion

			#region Constructor/Destructor

			public ProgressForm()
			{
				InitializeComponent();

				this.m_strErrMessage = null;
				this.m_nState = State_Ready;

				this.m_pButton.Tag = null;
				this.m_pButton.Click += new EventHandler(this.OnButtonClick);
			}

			#endregion

			#region Import Others

			/// <summary>
			/// Clearing bit 0x080000 removes the window's system menu and its title-bar close box,
			/// leaving the dialog's own button to close it.
			/// </summary>
			protected override CreateParams CreateParams
			{
				get
				{
					CreateParams cp = base.CreateParams;
					cp.Style &= ~0x080000;  // Turn off WS_SYSMENU
					return cp;
				}
			}

			#endregion

			#region Event Handlers

			/// <summary>
			/// The worker starts only after the base load, when the window handle exists, which the
			/// BeginInvoke calls in UpdateState need.
			/// </summary>
			protected override void OnLoad(EventArgs e)
			{
				base.OnLoad(e);
				this.StartWorker();
			}

			#endregion

			#region Internal APIs

			/// <summary>
			/// The request must be stored before ShowDialog, because loading the dialog starts the
			/// worker with m_pRequirements.
			/// </summary>
			public DialogResult RunDialog(DefinitionRequest pRequirements)
			{
				this.m_pRequirements = pRequirements;
				DialogResult eResult = this.ShowDialog();

				return eResult;
			}

			#endregion

			#region Helpers

			private void StartWorker()
			{
				// The request is passed as the thread's start argument, which Run casts back.
				this.m_pThread = new Thread(new ParameterizedThreadStart(this.Run));
				this.m_pThread.Start(this.m_pRequirements);
			}

			/// <summary>
			/// Runs on the UI thread from the button: under the lock it marks canceling and aborts
			/// the worker, swallowing any exception, then SetAborted closes the dialog with Abort.
			/// </summary>
			private void Cancel()
			{
				lock (this.m_pSyncObject)
				{
					try
					{
						this.m_nState = State_Canceling;
						if (this.m_pThread != null)
						{
							this.m_pThread.Abort();
							this.UpdateState();
						}
					}
					catch
					{ }
				}

				this.SetAborted();
			}

			private void SetRunning()
			{
				this.m_strErrMessage = null;
				this.m_nState = State_Running;
				this.UpdateState();
			}

			/// <summary>
			/// Clearing m_pThread here and in SetFailed means a later Cancel will not abort a
			/// finished thread.
			/// </summary>
			private void SetSucceeded()
			{
				this.m_pThread = null;
				this.m_nState = State_Succeeded;
				this.UpdateState();
			}

			private void SetFailed()
			{
				this.m_pThread = null;
				this.m_nState = State_Failed;
				this.UpdateState();
			}

			/// <summary>
			/// Resets to the ready state and closes with Abort, which OnCreateClick treats as not
			/// completed.
			/// </summary>
			private void SetAborted()
			{
				this.m_pThread = null;
				this.m_nState = State_Ready;
				this.UpdateState();

				this.DialogResult = DialogResult.Abort;
				this.Close();
			}
			#endregion

			#region Thread Member

			/// <summary>
			/// Worker thread body: marks running, calls the operation handler if one is set, then
			/// moves to succeeded or failed by the request's own flag. State changes happen under
			/// the lock so they do not interleave with Cancel.
			/// </summary>
			private void Run(object obj)
			{
				DefinitionRequest pRequirements;

				lock (this.m_pSyncObject)
				{
					this.SetRunning();
				}

				pRequirements = obj as DefinitionRequest;

				if (this.m_pOperationHandler != null)
				{
					this.m_pOperationHandler(this.m_pSyncObject, pRequirements);
				}

				lock (this.m_pSyncObject)
				{
					if (pRequirements.Succeeded())
						this.SetSucceeded();
					else
					{
						// The error text is kept for UpdateState, which posts it to
						// ShowErrorMessage.
						this.m_strErrMessage = pRequirements.ErrorMessage();
						this.SetFailed();
					}
				}
			}

			#endregion

			#region Event Handlers

			/// <summary>
			/// Ready closes with Ignore, running cancels, canceling does nothing, and succeeded or
			/// failed close with OK.
			/// </summary>
			private void OnButtonClick(object sender, EventArgs e)
			{
				switch (this.m_nState)
				{
					case State_Ready:
						{
							this.DialogResult = DialogResult.Ignore;
							this.Close();
							break;
						}
					case State_Running:
						{
							this.Cancel();
							break;
						}
					case State_Canceling:
						{
							// disable
							break;
						}
					case State_Succeeded:
					case State_Failed:
						{
							this.DialogResult = DialogResult.OK;
							this.Close();
							break;
						}
				}
			}

			#endregion

			#region Custom Code

			void SetMessage(string message)
			{
				this.m_pLabel.Text = message;
			}

			void SetCloseButton(bool enabled, string text)
			{
				this.m_pButton.Enabled = enabled;
				this.m_pButton.Text = text;
			}

			/// <summary>
			/// A null or empty message falls back to the unknown-error text.
			/// </summary>
			void ShowErrorMessage(string errMessage)
			{
				string message = (String.IsNullOrEmpty(errMessage) ? UnknownErrorMessage : errMessage);

				this.m_pLabel.Text = String.Format("Error: {0}", message);

				//
				// The following is code is for handling the case where the error messages is too long.
				// We first measure the size the label, given this label width and the default height.
				// If the value returned in this thing is too high (indicating the height is not enough),
				// we act accordingly (such as increasing dialog height and adjual the location of split bar)
				//
				{
					// With the 37 pixel label, wanting 60 gives 60 - 37 + 10 = 33 extra pixels for
					// dialog and splitter; wanting 30 still gives 3, so the dialog grows by 3
					// while the label shrinks to 30; wanting 20 gives -7 and nothing changes.
					int nNewHeight = this.m_pLabel.GetPreferredSize(new Size(this.m_pLabel.Width, 0)).Height;
					int nDiffHeight = nNewHeight - this.m_pLabel.Height + 10;

					if (nDiffHeight > 0)
					{
						// expand the current dialog by this amount
						this.Height += nDiffHeight;

						// expand the split bar by the same amount
						this.m_pSplitter.Height += nDiffHeight;

						// expand the label by the same amount
						this.m_pLabel.Height = nNewHeight;
					}
				}
			}



			/// <summary>
			/// May run on the worker or the UI thread; each change is posted with BeginInvoke so
			/// the label and button are set on the thread that owns the form. The state is read
			/// once so both posts match the same state.
			/// </summary>
			void UpdateState()
			{
				int nState = this.m_nState;

				switch (nState)
				{
					case State_Ready:
						{
							this.BeginInvoke(new SetMessageHandler(this.SetMessage), new object[] { ReadyMessage });
							this.BeginInvoke(new SetCloseButtonHandler(this.SetCloseButton), new object[] { true, "&Finish" });
							break;
						}
					case State_Running:
						{
							this.BeginInvoke(new SetMessageHandler(this.SetMessage), new object[] { RunningMessage });
							this.BeginInvoke(new SetCloseButtonHandler(this.SetCloseButton), new object[] { true, "&Cancel" });
							break;
						}
					case State_Canceling:
						{
							this.BeginInvoke(new SetMessageHandler(this.SetMessage), new object[] { CancelingMessage });
							this.BeginInvoke(new SetCloseButtonHandler(this.SetCloseButton), new object[] { false, "&Finish" });
							break;
						}
					case State_Succeeded:
						{
							this.BeginInvoke(new SetMessageHandler(this.SetMessage), new object[] { SucceededMessage });
							this.BeginInvoke(new SetCloseButtonHandler(this.SetCloseButton), new object[] { true, "&Finish" });
							break;
						}
					case State_Failed:
						{
							this.BeginInvoke(new ShowErrorHandler(this.ShowErrorMessage), new object[] { this.m_strErrMessage });
							this.BeginInvoke(new SetCloseButtonHandler(this.SetCloseButton), new object[] { true, "&Close" });
							break;
						}
				}
			}

			#endregion

			#region InvokeList

			/// <summary>
			/// Delegate types for the BeginInvoke calls in UpdateState.
			/// </summary>
			private delegate void SetMessageHandler(string text);
			private delegate void SetCloseButtonHandler(bool enabled, string text);
			private delegate void ShowErrorHandler(string message);

			#endregion

			#region Initializer

			private void InitializeComponent()
			{
				this.m_pSplitter = new SplitContainer();
				this.m_pLabel = new Label();
				this.m_pButton = new Button();
				this.m_pSplitter.Panel1.SuspendLayout();
				this.m_pSplitter.Panel2.SuspendLayout();
				this.m_pSplitter.SuspendLayout();
				this.SuspendLayout();

				// 
				// splitter
				// 
				this.m_pSplitter.FixedPanel = FixedPanel.Panel2;
				this.m_pSplitter.IsSplitterFixed = true;
				this.m_pSplitter.Location = new Point(0, 0);
				this.m_pSplitter.Name = "m_pSplitter";
				this.m_pSplitter.Orientation = Orientation.Horizontal;

				// 
				// splitter.Panel1
				// 
				this.m_pSplitter.Panel1.BackColor = SystemColors.Window;
				this.m_pSplitter.Panel1.Controls.Add(this.m_pLabel);

				// 
				// splitter.Panel2
				// 
				this.m_pSplitter.Panel2.Controls.Add(this.m_pButton);
				this.m_pSplitter.Size = new Size(390, 116);
				this.m_pSplitter.SplitterDistance = 64;
				this.m_pSplitter.SplitterWidth = 1;
				this.m_pSplitter.TabIndex = 0;

				// 
				// label
				// 
				this.m_pLabel.AutoSize = false;
				this.m_pLabel.Location = new Point(10, 20);
				this.m_pLabel.Name = "m_pLabel";
				this.m_pLabel.Size = new Size(380, 37);
				this.m_pLabel.TabIndex = 0;
				this.m_pLabel.Text = "";

				// 
				// button
				// 
				this.m_pButton.DialogResult = DialogResult.Cancel;
				this.m_pButton.Location = new Point(294, 11);
				this.m_pButton.Name = "m_pButton";
				this.m_pButton.Size = new Size(88, 26);
				this.m_pButton.TabIndex = 2;
				this.m_pButton.Text = "Cancel";
				this.m_pButton.UseVisualStyleBackColor = true;

				// 
				// ProgressForm
				// 
				this.AutoScaleDimensions = new SizeF(6F, 13F);
				this.AutoScaleMode = AutoScaleMode.Font;
				this.StartPosition = FormStartPosition.CenterParent;
				this.ClientSize = new Size(390, 116);
				this.Controls.Add(this.m_pSplitter);
				this.FormBorderStyle = FormBorderStyle.FixedDialog;
				this.MaximizeBox = false;
				this.MinimizeBox = false;
				this.Name = "ProgressForm";
				this.ShowIcon = false;
				this.ShowInTaskbar = false;
				this.Text = DefineTableForm.InfoTitleText;
				this.m_pSplitter.Panel1.ResumeLayout(false);
				this.m_pSplitter.Panel1.PerformLayout();
				this.m_pSplitter.Panel2.ResumeLayout(false);
				this.m_pSplitter.ResumeLayout(false);
				this.ResumeLayout(false);
			}
			#endregion
		}

		#endregion

		#region Instance Variables

		private List<ProcedureInfo> m_pProcedures;
		private Dictionary<ProcedureInfo, int> m_pParameters;
		private List<Control> m_pControls;

		private ProcedureInfo m_pSelectedProcedure;
		private ProgressForm m_pSQLRequirements;

		#endregion

	}

	#region Definition of ProcedureInfo

	/// <summary>
	/// Describes one procedure as a name plus an indexed list of parameter descriptors; each
	/// accessor returns null, or false, for an index outside the list.
	/// </summary>
	internal class ProcedureInfo
	{
		#region Instance Variables

		private struct ParameterDescriptor
		{
			public string Name;
			/// <summary>
			/// Holds comma-separated choices, split apart by ParameterOptions.
			/// </summary>
			public string Options;
			public string Value;
			public string Type;
			public bool Required;
		};

		private string m_strName;

		private List<ParameterDescriptor> m_pAllParameters;

		#endregion

		#region Internal Help Members

		/// <summary>
		/// Puts a space before each upper-case letter and trims the ends: "SchemaName" gives
		/// "Schema Name" and "SQLType" gives "S Q L Type". Null or empty input returns null.
		/// </summary>
		public static string SplitWords(string text)
		{
			if (!String.IsNullOrEmpty(text))
			{
				StringBuilder builder = new StringBuilder();
				foreach (Char ch in text)
				{
					if (Char.IsUpper(ch))
						builder.Append(" ");

					builder.Append(ch);
				}

				return builder.ToString().Trim(new char[] { ' ' });
			}

			return null;
		}

		#endregion

		#region Internal APIs

		public string Name()
		{
			return this.m_strName;
		}

		public int ParameterCount()
		{
			return this.m_pAllParameters.Count;
		}

		public string ParameterName(int nParamIndex)
		{
			if (nParamIndex > -1 && nParamIndex < this.m_pAllParameters.Count)
			{
				return this.m_pAllParameters[nParamIndex].Name;
			}

			return null;
		}

		public string[] ParameterOptions(int nParamIndex)
		{
			if (nParamIndex > -1 && nParamIndex < this.m_pAllParameters.Count)
			{
				string strChoices = this.m_pAllParameters[nParamIndex].Options;

				if (strChoices != null)
				{
					// Each piece is trimmed of spaces, so "Yes, No" gives "Yes" and "No"; empty
					// pieces stay as empty strings. A null option string returns null, which makes
					// AddParameterEntry use a text box.
					string[] arrChoices = strChoices.Split(',');

					List<string> pParamValues = new List<string>();
					foreach (string strParamValue in arrChoices)
					{
						pParamValues.Add(strParamValue.Trim(new char[] { ' ' }));
					}

					return pParamValues.ToArray();
				}
			}

			return null;
		}

		public string ParameterValue(int nParamIndex)
		{
			if (nParamIndex > -1 && nParamIndex < this.m_pAllParameters.Count)
			{
				return this.m_pAllParameters[nParamIndex].Value;
			}

			return null;
		}

		public string ParameterType(int nParamIndex)
		{
			if (nParamIndex > -1 && nParamIndex < this.m_pAllParameters.Count)
			{
				return this.m_pAllParameters[nParamIndex].Type;
			}

			return null;
		}

		public bool IsParameterRequired(int nParamIndex)
		{
			if (nParamIndex > -1 && nParamIndex < this.m_pAllParameters.Count)
			{
				return this.m_pAllParameters[nParamIndex].Required;
			}

			return false;
		}

		#endregion

		#region string Method

		/// <summary>
		/// The drop-down in DefineTableForm shows each procedure through this spaced name.
		/// </summary>
		public override string ToString()
		{
			return ProcedureInfo.SplitWords(this.m_strName);
		}

		#endregion
	}
	#endregion
	
	#region Definition of DefinitionRequest

	/// <summary>
	/// Carries the schema type and parameter values to the worker and the outcome back; it starts
	/// as not succeeded with an empty error text.
	/// </summary>
	internal class DefinitionRequest : EventArgs
	{
		private string m_strSchemaType;
		private Dictionary<string, string> m_paramValues;
		private bool m_bSucceeded;
		private string m_strErrMessage;

		internal DefinitionRequest(string schemaType, Dictionary<string, string> parameters)
		{
			this.m_strSchemaType = schemaType;
			this.m_paramValues = parameters;

			this.m_bSucceeded = false;
			this.m_strErrMessage = "";
		}

		public bool Succeeded()
		{
			return this.m_bSucceeded;
		}
		public string ErrorMessage()
		{
			// A null error text reads as empty, which ShowErrorMessage replaces with its
			// unknown-error text.
			return (this.m_strErrMessage == null ? "" : this.m_strErrMessage);
		}
	}
	#endregion
}
