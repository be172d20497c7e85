/*
 * Provides a modal editor for one step type. AddStepType starts from a blank form and creates the
 * object only when OK is pressed. EditStepType needs StepType set first and loads its fields into
 * the controls. The OK handler copies every control back onto the object and stores it, so
 * EditStepType's result only reports that this happened. The execution-type combo rows and
 * m_executionTypes stay index-aligned, and that is how a selected row maps back to an enum value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.JTX;

namespace ESRI.ArcGIS.JTXUI.Forms
{
	/// <summary>
	/// Adds a step type to the configuration (AddStepType) or edits one (StepType, then
	/// EditStepType). OK stores the step type; an empty name keeps OK disabled.
	/// </summary>
	public class frmStepType : System.Windows.Forms.Form
	{
		// The execution types the step type library has a folder for.
		private static readonly jtxExecutionType[] s_aExecutionTypes = {
			jtxExecutionType.jtxExecutionTypeProcedural, jtxExecutionType.jtxExecutionTypeQuestion,
			jtxExecutionType.jtxExecutionTypeExecutableAction, jtxExecutionType.jtxExecutionTypeProgrammatic,
			jtxExecutionType.jtxExecutionTypeFile, jtxExecutionType.jtxExecutionTypeURL };
		/// <summary>
		/// Must stay in the same order as s_aExecutionTypes, because the combo rows are built from
		/// these names.
		/// </summary>
		private static readonly string[] s_aExecutionTypeNames = {
			"Procedural", "Question", "Executable", "Programmatic", "File", "URL" };

		private TextBox txtName;
		private TextBox txtDescription;
		private ComboBox cboExecutionType;
		private TextBox txtProgram;
		private TextBox txtArguments;
		private ComboBox cboIndicatorShape;
		private CheckBox chkVisible;
		private Button button_okay;
		private Button button_cancel;

		private IJTXDatabase m_pDatabase;
		private IJTXStepType m_pStepType;
		/// <summary>
		/// A per-form copy, because SetExecutionType may append a type that is not in the static
		/// list.
		/// </summary>
		private List<jtxExecutionType> m_executionTypes = new List<jtxExecutionType>(s_aExecutionTypes);
		/// <summary>
		/// All indicator values in enum order. The indicator combo rows are built in the same
		/// order, so a row index maps straight back through GetValue.
		/// </summary>
		private Array m_aIndicators = Enum.GetValues(typeof(jtxStepTypeIndicator));

		public frmStepType(IJTXDatabase pDatabase)
		{
			InitializeComponent();
			m_pDatabase = pDatabase;
		}

		public frmStepType(IJTXDatabase pDatabase, jtxExecutionType eExecutionType) : this(pDatabase)
		{
			// Preselects the type for AddStepType, which does not reset the controls.
			SetExecutionType(eExecutionType);
		}

		/// <summary>
		/// The step type EditStepType edits.
		/// </summary>
		public IJTXStepType StepType
		{
			get { return m_pStepType; }
			set { m_pStepType = value; }
		}

		/// <summary>
		/// Shows an empty step type; on OK it is created in the configuration and returned, on
		/// Cancel nothing is created and null is returned.
		/// </summary>
		public IJTXStepType AddStepType(IWin32Window owner)
		{
			// Clearing the field makes the OK handler create a new step type instead of
			// overwriting one set through StepType.
			m_pStepType = null;
			Text = "Add Step Type";
			if (ShowDialog(owner) != DialogResult.OK)
				return null;
			return m_pStepType;
		}

		/// <summary>
		/// Shows StepType; OK stores the edits. Returns true after OK.
		/// </summary>
		public bool EditStepType(IWin32Window owner)
		{
			// StepType must be set before this call; a null step type throws here.
			txtName.Text = m_pStepType.Name;
			txtDescription.Text = m_pStepType.Description;
			SetExecutionType(m_pStepType.ExecutionType);
			txtProgram.Text = m_pStepType.ProgramCalled;
			List<string> arguments = new List<string>();
			if (m_pStepType.Arguments != null)
			{
				foreach (object pArgument in m_pStepType.Arguments)
					arguments.Add(Convert.ToString(pArgument));
			}
			// Shows one argument per line, each converted to text.
			txtArguments.Lines = arguments.ToArray();
			IJTXStepType2 pStepType2 = m_pStepType as IJTXStepType2;
			if (pStepType2 != null)
				cboIndicatorShape.SelectedIndex = Array.IndexOf(m_aIndicators, pStepType2.IndicatorShape);
			chkVisible.Checked = m_pStepType.Visible;
			Text = "Edit Step Type";
			return ShowDialog(owner) == DialogResult.OK;
		}

		private void SetExecutionType(jtxExecutionType eExecutionType)
		{
			// A type outside the fixed list, such as one read from an existing step type, is
			// appended to the list and the combo at the same index. Saving therefore writes it
			// back unchanged.
			int iIndex = m_executionTypes.IndexOf(eExecutionType);
			if (iIndex < 0)
			{
				m_executionTypes.Add(eExecutionType);
				iIndex = cboExecutionType.Items.Add(eExecutionType.ToString());
			}
			cboExecutionType.SelectedIndex = iIndex;
		}

		private void InitializeComponent()
		{
			txtName = (TextBox)AddRow("Name:", new TextBox(), 12, 20);
			txtName.TextChanged += new EventHandler(txtName_TextChanged);
			txtDescription = (TextBox)AddRow("Description:", new TextBox(), 38, 48);
			txtDescription.Multiline = true;
			txtDescription.ScrollBars = ScrollBars.Vertical;
			cboExecutionType = (ComboBox)AddRow("Execution type:", new ComboBox(), 92, 21);
			cboExecutionType.DropDownStyle = ComboBoxStyle.DropDownList;
			cboExecutionType.Items.AddRange(s_aExecutionTypeNames);
			cboExecutionType.SelectedIndex = 0;
			txtProgram = (TextBox)AddRow("Program:", new TextBox(), 119, 20);
			txtArguments = (TextBox)AddRow("Arguments:", new TextBox(), 145, 48);
			txtArguments.Multiline = true;
			txtArguments.ScrollBars = ScrollBars.Vertical;
			cboIndicatorShape = (ComboBox)AddRow("Indicator shape:", new ComboBox(), 199, 21);
			cboIndicatorShape.DropDownStyle = ComboBoxStyle.DropDownList;
			foreach (object pIndicator in m_aIndicators)
				cboIndicatorShape.Items.Add(pIndicator.ToString().Replace("jtxStepTypeIndicator", ""));
			cboIndicatorShape.SelectedIndex = Array.IndexOf(m_aIndicators, jtxStepTypeIndicator.jtxStepTypeIndicatorStandard);

			chkVisible = new CheckBox();
			chkVisible.Text = "Visible while running";
			chkVisible.Location = new Point(108, 226);
			chkVisible.Size = new Size(260, 20);

			button_okay = new Button();
			button_okay.Text = "OK";
			button_okay.Location = new Point(212, 256);
			button_okay.Size = new Size(75, 23);
			button_okay.Enabled = false;
			button_okay.Click += new EventHandler(button_okay_Click);

			button_cancel = new Button();
			button_cancel.Text = "Cancel";
			button_cancel.Location = new Point(293, 256);
			button_cancel.Size = new Size(75, 23);
			button_cancel.DialogResult = DialogResult.Cancel;

			Controls.Add(chkVisible);
			Controls.Add(button_okay);
			Controls.Add(button_cancel);
			AcceptButton = button_okay;
			CancelButton = button_cancel;
			ClientSize = new Size(380, 291);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
		}

		/// <summary>
		/// Places the caption at X 12, lowered 3 pixels to line up with the control's text, and the
		/// control at X 108 with a width of 260.
		/// </summary>
		private Control AddRow(string sLabel, Control pControl, int y, int iHeight)
		{
			Label pLabel = new Label();
			pLabel.Text = sLabel;
			pLabel.Location = new Point(12, y + 3);
			pLabel.Size = new Size(92, 15);
			pControl.Location = new Point(108, y);
			pControl.Size = new Size(260, iHeight);
			Controls.Add(pLabel);
			Controls.Add(pControl);
			return pControl;
		}

		private void txtName_TextChanged(object sender, EventArgs e)
		{
			// A name made only of spaces still enables OK.
			button_okay.Enabled = (txtName.Text.Length > 0);
		}

		private void button_okay_Click(object sender, EventArgs e)
		{
			// A new step type is created only here, on OK, so Cancel leaves the configuration
			// untouched.
			if (m_pStepType == null)
				m_pStepType = ((IJTXConfigurationEdit)m_pDatabase.ConfigurationManager).CreateStepType();
			m_pStepType.Name = txtName.Text;
			m_pStepType.Description = txtDescription.Text;
			m_pStepType.ExecutionType = m_executionTypes[cboExecutionType.SelectedIndex];
			m_pStepType.ProgramCalled = txtProgram.Text;
			List<object> arguments = new List<object>();
			// Lines are trimmed and blank ones dropped. For example, the three lines "-c", "" and
			// "  x " give two arguments, "-c" and "x".
			foreach (string sArgument in txtArguments.Lines)
			{
				if (sArgument.Trim().Length > 0)
					arguments.Add(sArgument.Trim());
			}
			m_pStepType.Arguments = arguments.ToArray();
			IJTXStepType2 pStepType2 = m_pStepType as IJTXStepType2;
			// Only step types that expose IJTXStepType2 get an indicator shape, and only when a
			// row is selected.
			if (pStepType2 != null && cboIndicatorShape.SelectedIndex >= 0)
				pStepType2.IndicatorShape = (jtxStepTypeIndicator)m_aIndicators.GetValue(cboIndicatorShape.SelectedIndex);
			m_pStepType.Visible = chkVisible.Checked;
			m_pStepType.Store();
			// Setting DialogResult makes ShowDialog return OK to AddStepType or EditStepType.
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
