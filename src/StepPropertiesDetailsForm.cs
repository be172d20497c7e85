/*
 * Dialog that shows a workflow step's settings and lets the caller read back the user's choices
 * after it closes. The constructor stores the step and database and sets which controls can be
 * edited. The Load handler fills the controls, from the step itself the first time and from the
 * last selections on later loads. OK parses the percent-complete text into m_percentComplete
 * before closing, and the caller then reads the public properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using ESRI.ArcGIS.JTX;

namespace ESRI.ArcGIS.JTXUI
{
	public class StepPropertiesDetailsForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox_advancedOptions;
		private System.Windows.Forms.Button button_cancel;
		private System.Windows.Forms.Button button_okay;
		private System.Windows.Forms.CheckBox checkBox_autoRun;
		private System.Windows.Forms.CheckBox checkBox_startsConcurrency;
		private System.Windows.Forms.CheckBox checkBox_async;
		private System.Windows.Forms.GroupBox groupBox_executionProperties;
		private System.Windows.Forms.TextBox textBox_executable;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBox_arguments;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox checkBox_hideJTX;
		private System.Windows.Forms.GroupBox groupBox_status;
		private System.Windows.Forms.TextBox textBox_percentComplete;
		private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox comboBox_workflowStatus;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label_stepID;
		private System.Windows.Forms.Label label_stepTypeName;
        private GroupBox groupBox1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Supplies the configuration manager that Load uses to look up the step's type by ID.
        /// </summary>
        private IJTXDatabase m_ipDatabase;
        /// <summary>
        /// Updated only by a successful OK, so after Cancel or a failed parse PercentComplete still
        /// returns the value from the first load.
        /// </summary>
        private double m_percentComplete;
        private IJTXStep m_ipStep;

        /// <summary>
        /// True until the first Load has copied the step's stored values into the controls; later
        /// loads keep what the user last chose.
        /// </summary>
        private bool m_bFirstLoad;
        private ComboBox cboNotificationTypes;

		public StepPropertiesDetailsForm(
			IJTXDatabase ipDatabase,
			IJTXStep ipStep,
			bool bEditable)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // The controls touched below exist only because InitializeComponent has already run.
            m_ipStep = ipStep;
            m_ipDatabase = ipDatabase;
            // make controls read only if this is read only
            this.groupBox_advancedOptions.Enabled = bEditable;
            // Percent complete is made read-only rather than disabled, so its value stays readable
            // in read-only mode.
            this.textBox_percentComplete.ReadOnly = !bEditable;
            this.comboBox_workflowStatus.Enabled = bEditable;
            this.cboNotificationTypes.Enabled = bEditable;
            m_bFirstLoad = true;
		}

		public bool AutoRun
		{
			get { return checkBox_autoRun.Checked; }
		}

		public bool StartsConcurrency
		{
			get { return checkBox_startsConcurrency.Checked; }
		}

		public bool Asynchronous
		{
			get { return checkBox_async.Checked; }
		}

		public bool HideJTX
		{
			get { return checkBox_hideJTX.Checked; }
		}

		public int StatusID
		{
			get
			{
                // Returns -1 when nothing is selected, for example when no cached status matched
                // the step's status ID.
                if (this.comboBox_workflowStatus.SelectedIndex < 0)
                    return -1;
				// Every item is added by LoadStatuses as a StatusEntry, so the cast gives the
				// entry whose status ID is returned.
				StatusEntry se = this.comboBox_workflowStatus.SelectedItem as StatusEntry;
				return se.Status.ID;
			}
		}

		public double PercentComplete
		{
			get { return m_percentComplete; }
		}

        /// <summary>
        /// Returns GUID of notification type.  Empty string is returned if null is selected.
        /// </summary>
        public string NotificationTypeGUID
        {
            get
            {
                // The blank first item is a plain string, so choosing it, or having no selection,
                // yields the empty string.
                if (cboNotificationTypes.SelectedItem != null && 
                    cboNotificationTypes.SelectedItem is NotificationTypeDisplay)
                {
                    return ((NotificationTypeDisplay)cboNotificationTypes.SelectedItem).GUID;
                }
                return "";
            }
        }

		private void StepPropertiesDetailsForm_Load(object sender, System.EventArgs e)
		{
            IJTXStep4 step4 = m_ipStep as IJTXStep4;
            IJTXStepType stepType = m_ipDatabase.ConfigurationManager.GetStepTypeByID(m_ipStep.StepTypeID);
            // in the first load, we display the original values
            if (m_bFirstLoad)
            {
                // The first load takes the status, notification type, percent and options from the
                // step's stored values.
                LoadStatuses(step4.StatusID);
                LoadNotifTypes(step4.NotificationType);
                textBox_percentComplete.Text = step4.DefaultPercComplete.ToString();
                m_percentComplete = step4.DefaultPercComplete;
                checkBox_async.Checked = m_ipStep.Async;
                checkBox_autoRun.Checked = m_ipStep.AutoRun;
                checkBox_startsConcurrency.Checked = m_ipStep.CanSpawnConcurrency;
                checkBox_hideJTX.Checked = stepType.Visible;
                m_bFirstLoad = false;
            }
                // on any later load, display the last set values
            else
            {
                // Both arguments are read from the current selections before LoadStatuses and
                // LoadNotifTypes clear and rebuild the lists, so the choices survive a reload.
                LoadStatuses(StatusID);
                LoadNotifTypes(NotificationTypeGUID);
            }
            // the rest just sets up read only fields which never change.
            checkBox_async.Enabled = (stepType.ExecutionType == jtxExecutionType.jtxExecutionTypeExecutable);
            label_stepID.Text = "Step ID: " + m_ipStep.StepID.ToString();
            label_stepTypeName.Text = "Step Type Name: " + stepType.Name;
            string sParameterSet = "";
            object[] arguments = stepType.Arguments;
            // Joins the arguments with single spaces, so {"a", "b"} gives "a b" and an empty array
            // gives "".
            for (int i = 0; i < arguments.Length; i++)
            {
                if (i > 0)
                    sParameterSet += " ";
                sParameterSet += arguments.GetValue(i).ToString();
            }
            string sProgram = stepType.ProgramCalled;
            // see if the program called begins with a GUID like this:
            //   {9B19B16E-8224-4F69-96D3-6BBC8B4F5F07}sdedoe9.exe
            // If it begins with a guid, then we don't want to display it in the UI
            if (!String.IsNullOrEmpty(sProgram) && sProgram.Length > 37 && sProgram[0] == '{' && sProgram[37] == '}')
            {
                if (sProgram.Length > 38)
                    textBox_executable.Text = sProgram.Substring(38);
                else
                    textBox_executable.Text = sProgram;
            }
            else
                textBox_executable.Text = stepType.ProgramCalled;
            textBox_arguments.Text = sParameterSet;
		}

        /// <summary>
        /// Display the list of statuses from the configuration manager
        /// </summary>
        /// <param name="currentStatus">Current status.</param>
        private void LoadStatuses(int currentStatus)
		{
            // Items are added in the dictionary's enumeration order.
            Dictionary<String, IJTXStatus> statuses = ConfigurationCache.GetStatuses();
            IEnumerator<IJTXStatus> eStatus = statuses.Values.GetEnumerator();
			eStatus.Reset();
            this.comboBox_workflowStatus.Items.Clear();
			while (eStatus.MoveNext())
			{
                int iIndex = this.comboBox_workflowStatus.Items.Add(new StatusEntry(eStatus.Current));
                // If no status matches, the list was cleared and SelectedIndex stays -1, which
                // StatusID reports as -1.
                if (eStatus.Current.ID == currentStatus)
                    this.comboBox_workflowStatus.SelectedIndex = iIndex;
			}
		}

        /// <summary>
        /// Display the list of notification types from the configuration manager
        /// </summary>
        /// <param name="currentNotificationType">Current notification type.</param>
        private void LoadNotifTypes(string currentNotificationType)
        {
            cboNotificationTypes.Items.Clear();
            NotificationTypeDisplay selectedItem = null;

            // The blank entry lets the user choose no notification type.
            cboNotificationTypes.Items.Add("");
            NotificationTypeDisplay notifTypeDisplay = null;

            foreach (IJTXNotificationType notifType in ConfigurationCache.GetNotificationTypes().Values)
            {
                notifTypeDisplay = new NotificationTypeDisplay(notifType);
                cboNotificationTypes.Items.Add(notifTypeDisplay);

                // The item that NotificationTypeDisplay.Equals matches to the current GUID string
                // becomes the selection; if none matches, selectedItem stays null.
                if (notifTypeDisplay.Equals(currentNotificationType))
                    selectedItem = notifTypeDisplay;
            }

            // Setting null leaves nothing selected, so NotificationTypeGUID then returns "".
            cboNotificationTypes.SelectedItem = selectedItem;
        }

		private void button_okay_Click(object sender, System.EventArgs e)
		{
            double percentComplete = 0;
            // TryParse uses the current culture and does no range check, so "150" is accepted. On
            // failure the form stays open and m_percentComplete keeps its old value.
            if (Double.TryParse(this.textBox_percentComplete.Text, out percentComplete))
            {
                m_percentComplete = percentComplete;
                // Setting DialogResult on a modal form is what tells the caller that OK was
                // accepted.
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                MessageBox.Show(this, Properties.Resources.PercentCompleteExpectsDouble,
                    Properties.Resources.InputError, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
		}

		private void button_cancel_Click(object sender, System.EventArgs e)
		{
			// The Cancel button's DialogResult is also set in InitializeComponent, so pressing Esc
			// through CancelButton gives the same result.
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Designer components are released only on an explicit Dispose, not from a finalizer.
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StepPropertiesDetailsForm));
            this.groupBox_advancedOptions = new System.Windows.Forms.GroupBox();
            this.checkBox_hideJTX = new System.Windows.Forms.CheckBox();
            this.checkBox_async = new System.Windows.Forms.CheckBox();
            this.checkBox_startsConcurrency = new System.Windows.Forms.CheckBox();
            this.checkBox_autoRun = new System.Windows.Forms.CheckBox();
            this.button_cancel = new System.Windows.Forms.Button();
            this.button_okay = new System.Windows.Forms.Button();
            this.groupBox_executionProperties = new System.Windows.Forms.GroupBox();
            this.textBox_arguments = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox_executable = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox_status = new System.Windows.Forms.GroupBox();
            this.comboBox_workflowStatus = new System.Windows.Forms.ComboBox();
            this.textBox_percentComplete = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label_stepID = new System.Windows.Forms.Label();
            this.label_stepTypeName = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cboNotificationTypes = new System.Windows.Forms.ComboBox();
            this.groupBox_advancedOptions.SuspendLayout();
            this.groupBox_executionProperties.SuspendLayout();
            this.groupBox_status.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox_advancedOptions
            // 
            resources.ApplyResources(this.groupBox_advancedOptions, "groupBox_advancedOptions");
            this.groupBox_advancedOptions.Controls.Add(this.checkBox_hideJTX);
            this.groupBox_advancedOptions.Controls.Add(this.checkBox_async);
            this.groupBox_advancedOptions.Controls.Add(this.checkBox_startsConcurrency);
            this.groupBox_advancedOptions.Controls.Add(this.checkBox_autoRun);
            this.groupBox_advancedOptions.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox_advancedOptions.Name = "groupBox_advancedOptions";
            this.groupBox_advancedOptions.TabStop = false;
            // 
            // checkBox_hideJTX
            // 
            this.checkBox_hideJTX.AutoCheck = false;
            resources.ApplyResources(this.checkBox_hideJTX, "checkBox_hideJTX");
            this.checkBox_hideJTX.Name = "checkBox_hideJTX";
            this.checkBox_hideJTX.UseVisualStyleBackColor = true;
            // 
            // checkBox_async
            // 
            resources.ApplyResources(this.checkBox_async, "checkBox_async");
            this.checkBox_async.Name = "checkBox_async";
            this.checkBox_async.UseVisualStyleBackColor = true;
            // 
            // checkBox_startsConcurrency
            // 
            resources.ApplyResources(this.checkBox_startsConcurrency, "checkBox_startsConcurrency");
            this.checkBox_startsConcurrency.Name = "checkBox_startsConcurrency";
            this.checkBox_startsConcurrency.UseVisualStyleBackColor = true;
            // 
            // checkBox_autoRun
            // 
            resources.ApplyResources(this.checkBox_autoRun, "checkBox_autoRun");
            this.checkBox_autoRun.Name = "checkBox_autoRun";
            this.checkBox_autoRun.UseVisualStyleBackColor = true;
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // button_okay
            // 
            resources.ApplyResources(this.button_okay, "button_okay");
            this.button_okay.Name = "button_okay";
            this.button_okay.UseVisualStyleBackColor = true;
            this.button_okay.Click += new System.EventHandler(this.button_okay_Click);
            // 
            // groupBox_executionProperties
            // 
            resources.ApplyResources(this.groupBox_executionProperties, "groupBox_executionProperties");
            this.groupBox_executionProperties.Controls.Add(this.textBox_arguments);
            this.groupBox_executionProperties.Controls.Add(this.label2);
            this.groupBox_executionProperties.Controls.Add(this.textBox_executable);
            this.groupBox_executionProperties.Controls.Add(this.label1);
            this.groupBox_executionProperties.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox_executionProperties.Name = "groupBox_executionProperties";
            this.groupBox_executionProperties.TabStop = false;
            // 
            // textBox_arguments
            // 
            resources.ApplyResources(this.textBox_arguments, "textBox_arguments");
            this.textBox_arguments.Name = "textBox_arguments";
            this.textBox_arguments.ReadOnly = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label2.Name = "label2";
            // 
            // textBox_executable
            // 
            resources.ApplyResources(this.textBox_executable, "textBox_executable");
            this.textBox_executable.Name = "textBox_executable";
            this.textBox_executable.ReadOnly = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label1.Name = "label1";
            // 
            // groupBox_status
            // 
            resources.ApplyResources(this.groupBox_status, "groupBox_status");
            this.groupBox_status.Controls.Add(this.comboBox_workflowStatus);
            this.groupBox_status.Controls.Add(this.textBox_percentComplete);
            this.groupBox_status.Controls.Add(this.label4);
            this.groupBox_status.Controls.Add(this.label6);
            this.groupBox_status.Controls.Add(this.label5);
            this.groupBox_status.Controls.Add(this.label3);
            this.groupBox_status.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox_status.Name = "groupBox_status";
            this.groupBox_status.TabStop = false;
            // 
            // comboBox_workflowStatus
            // 
            resources.ApplyResources(this.comboBox_workflowStatus, "comboBox_workflowStatus");
            this.comboBox_workflowStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox_workflowStatus.FormattingEnabled = true;
            this.comboBox_workflowStatus.Name = "comboBox_workflowStatus";
            // 
            // textBox_percentComplete
            // 
            resources.ApplyResources(this.textBox_percentComplete, "textBox_percentComplete");
            this.textBox_percentComplete.Name = "textBox_percentComplete";
            // 
            // label4
            // 
            this.label4.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label6.Name = "label6";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label5.Name = "label5";
            // 
            // label3
            // 
            this.label3.FlatStyle = System.Windows.Forms.FlatStyle.System;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label_stepID
            // 
            resources.ApplyResources(this.label_stepID, "label_stepID");
            this.label_stepID.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label_stepID.Name = "label_stepID";
            // 
            // label_stepTypeName
            // 
            resources.ApplyResources(this.label_stepTypeName, "label_stepTypeName");
            this.label_stepTypeName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.label_stepTypeName.Name = "label_stepTypeName";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.cboNotificationTypes);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // cboNotificationTypes
            // 
            resources.ApplyResources(this.cboNotificationTypes, "cboNotificationTypes");
            this.cboNotificationTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboNotificationTypes.FormattingEnabled = true;
            this.cboNotificationTypes.Name = "cboNotificationTypes";
            this.cboNotificationTypes.Sorted = true;
            // 
            // StepPropertiesDetailsForm
            // 
            this.AcceptButton = this.button_okay;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_cancel;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label_stepTypeName);
            this.Controls.Add(this.label_stepID);
            this.Controls.Add(this.groupBox_status);
            this.Controls.Add(this.groupBox_executionProperties);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.button_okay);
            this.Controls.Add(this.groupBox_advancedOptions);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StepPropertiesDetailsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.StepPropertiesDetailsForm_Load);
            this.groupBox_advancedOptions.ResumeLayout(false);
            this.groupBox_advancedOptions.PerformLayout();
            this.groupBox_executionProperties.ResumeLayout(false);
            this.groupBox_executionProperties.PerformLayout();
            this.groupBox_status.ResumeLayout(false);
            this.groupBox_status.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
