/*
 * Shows a dialog for viewing and editing one workflow step: its assignee, its skip and self-check
 * options, its name, and further settings through a second details dialog. The constructor stores
 * the step, the database and the flags, then applies edit mode. The Load handler works out
 * assignment privileges, fills the assignee tree through LoadUsersAndGroups and copies the step's
 * values into the controls. Clicking OK runs ApplyChanges, which writes the control values back to
 * the step and stores it, then closes with an OK result so callers can read Step and the possibly
 * renamed StepLabel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.TomSawyer;
using ESRI.ArcGIS.JTX.Utilities;
using ESRI.ArcGIS.JTXUI.Forms;

namespace ESRI.ArcGIS.JTXUI
{
    public class StepPropertiesForm : System.Windows.Forms.Form
    {
        #region Windows Form Designer generated code
        private System.ComponentModel.IContainer components = null;

        private Button button_okay;
        private Button button_cancel;
        private GroupBox groupBox_assignment;
        private GroupBox groupBox_options;
        private Button button_details;
        private GroupBox groupBox_description;
        private CheckBox checkBox_selfCheck;
        private TextBox textBox_description;
        private CheckBox checkBox_canSkip;
        private Label label_name;
        private TextBox textbox_name;
        private JobAssignmentTreeDropDown assignmentTree;
		
        /// <summary>
        /// Created on the first Details click and kept for the life of the form, so its last
        /// DialogResult and values persist until OK is clicked; Dispose releases it.
        /// </summary>
        private StepPropertiesDetailsForm m_stepPropsDetailsForm;
        private IJTXDatabase m_ipDatabase;
        private IJTXStep m_ipStep;
        /// <summary>
        /// Full names of the users offered in the assignment tree; LoadUsersAndGroups clears and
        /// rebuilds it on each call.
        /// </summary>
        private List<string> m_shownUserList;
        /// <summary>
        /// Names of the groups offered in the assignment tree; LoadUsersAndGroups rebuilds it
        /// alongside the user list.
        /// </summary>
        private List<string> m_shownGroupList;
        private bool m_bEditable;
        private bool m_bCheckPrivileges;
        private bool m_bStepAssignable;
        /// <summary>
        /// LoadUsersAndGroups resets this to true and clears it on the restricted paths; Load then
        /// locks the tree from it.
        /// </summary>
        private bool m_bCanReassign = true;
        private bool m_bCanAssignAnyStep;
        private bool m_bHasGroupAssignment;
        private bool m_bHasIndividualAssignment;
        /// <summary>
        /// Set when the step names a user or group that the configuration cannot find.
        /// </summary>
        private bool m_bBadAssignment;
        private string m_sLabel;
        
        /// <summary>
        /// Also disposes the cached details dialog, which is not held in components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (m_stepPropsDetailsForm != null)
                {
                    m_stepPropsDetailsForm.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources =
			    new System.ComponentModel.ComponentResourceManager(
				    typeof(StepPropertiesForm));
            this.button_okay = new System.Windows.Forms.Button();
            this.button_cancel = new System.Windows.Forms.Button();
            this.groupBox_assignment = new System.Windows.Forms.GroupBox();
            this.groupBox_options = new System.Windows.Forms.GroupBox();
            this.checkBox_canSkip = new System.Windows.Forms.CheckBox();
            this.checkBox_selfCheck = new System.Windows.Forms.CheckBox();
            this.button_details = new System.Windows.Forms.Button();
            this.groupBox_description = new System.Windows.Forms.GroupBox();
            this.textBox_description = new System.Windows.Forms.TextBox();
            this.label_name = new System.Windows.Forms.Label();
            this.textbox_name = new System.Windows.Forms.TextBox();
            this.assignmentTree = new ESRI.ArcGIS.JTXUI.Forms.JobAssignmentTreeDropDown();
            this.groupBox_assignment.SuspendLayout();
            this.groupBox_options.SuspendLayout();
            this.groupBox_description.SuspendLayout();
            this.SuspendLayout();
            // 
            // button_okay
            // 
            resources.ApplyResources(this.button_okay, "button_okay");
            this.button_okay.Name = "button_okay";
            this.button_okay.UseVisualStyleBackColor = true;
            this.button_okay.Click += new System.EventHandler(this.button_okay_Click);
            // 
            // button_cancel
            // 
            resources.ApplyResources(this.button_cancel, "button_cancel");
            this.button_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button_cancel.Name = "button_cancel";
            this.button_cancel.UseVisualStyleBackColor = true;
            this.button_cancel.Click += new System.EventHandler(this.button_cancel_Click);
            // 
            // groupBox_assignment
            // 
            resources.ApplyResources(this.groupBox_assignment, "groupBox_assignment");
            this.groupBox_assignment.Controls.Add(this.assignmentTree);
            this.groupBox_assignment.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox_assignment.Name = "groupBox_assignment";
            this.groupBox_assignment.TabStop = false;
            // 
            // groupBox_options
            // 
            resources.ApplyResources(this.groupBox_options, "groupBox_options");
            this.groupBox_options.Controls.Add(this.checkBox_canSkip);
            this.groupBox_options.Controls.Add(this.checkBox_selfCheck);
            this.groupBox_options.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox_options.Name = "groupBox_options";
            this.groupBox_options.TabStop = false;
            // 
            // checkBox_canSkip
            // 
            resources.ApplyResources(this.checkBox_canSkip, "checkBox_canSkip");
            this.checkBox_canSkip.Name = "checkBox_canSkip";
            this.checkBox_canSkip.UseVisualStyleBackColor = true;
            // 
            // checkBox_selfCheck
            // 
            resources.ApplyResources(this.checkBox_selfCheck, "checkBox_selfCheck");
            this.checkBox_selfCheck.Name = "checkBox_selfCheck";
            this.checkBox_selfCheck.UseVisualStyleBackColor = true;
            // 
            // button_details
            // 
            resources.ApplyResources(this.button_details, "button_details");
            this.button_details.Name = "button_details";
            this.button_details.UseVisualStyleBackColor = true;
            this.button_details.Click += new System.EventHandler(this.button_details_Click);
            // 
            // groupBox_description
            // 
            resources.ApplyResources(this.groupBox_description, "groupBox_description");
            this.groupBox_description.Controls.Add(this.textBox_description);
            this.groupBox_description.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox_description.Name = "groupBox_description";
            this.groupBox_description.TabStop = false;
            // 
            // textBox_description
            // 
            resources.ApplyResources(this.textBox_description, "textBox_description");
            this.textBox_description.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox_description.Name = "textBox_description";
            this.textBox_description.ReadOnly = true;
            this.textBox_description.ShortcutsEnabled = false;
            // 
            // label_name
            // 
            resources.ApplyResources(this.label_name, "label_name");
            this.label_name.Name = "label_name";
            // 
            // textbox_name
            // 
            resources.ApplyResources(this.textbox_name, "textbox_name");
            this.textbox_name.Name = "textbox_name";
            this.textbox_name.TextChanged += new System.EventHandler(this.textbox_name_TextChanged);
            // 
            // assignmentTree
            // 
            resources.ApplyResources(this.assignmentTree, "assignmentTree");
            this.assignmentTree.Name = "assignmentTree";
            // 
            // StepPropertiesForm
            // 
            this.AcceptButton = this.button_okay;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button_cancel;
            this.Controls.Add(this.textbox_name);
            this.Controls.Add(this.label_name);
            this.Controls.Add(this.groupBox_options);
            this.Controls.Add(this.groupBox_description);
            this.Controls.Add(this.groupBox_assignment);
            this.Controls.Add(this.button_cancel);
            this.Controls.Add(this.button_details);
            this.Controls.Add(this.button_okay);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StepPropertiesForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.StepPropertiesForm_Load);
            this.groupBox_assignment.ResumeLayout(false);
            this.groupBox_options.ResumeLayout(false);
            this.groupBox_options.PerformLayout();
            this.groupBox_description.ResumeLayout(false);
            this.groupBox_description.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Constructors

        public StepPropertiesForm(IJTXDatabase ipDatabase, 
            IJTXStep ipStep, string sLabel, bool bEnableEditMode, bool bCheckPrivileges, bool bStepAssignable)
		{
			// SetEditMode runs here, before Load, so m_bEditable is already set when the Load
			// handler and the details dialog read it.
			InitializeComponent();
			
			m_ipDatabase = ipDatabase;
			m_ipStep = ipStep;
			m_bCheckPrivileges = bCheckPrivileges;			
			m_bStepAssignable = bStepAssignable;
			m_sLabel = sLabel;
			SetEditMode(bEnableEditMode);
		}
        
        #endregion
        
        #region Properties

        public IJTXStep Step
        {
            get { return m_ipStep; }
        }
        
        /// <summary>
        /// Holds the label passed in until OK is clicked; after that it is the name typed into the
        /// form.
        /// </summary>
        public string StepLabel
        {
            get { return m_sLabel; }
        }

        #endregion
        
        #region Private Methods

        /// <summary>
        /// Enables or disables the assignment and options groups together and records the mode for
        /// later use.
        /// </summary>
        private void SetEditMode(bool bEditable)
        {
            groupBox_assignment.Enabled = bEditable;
            groupBox_options.Enabled = bEditable;
            m_bEditable = bEditable;
        }

        /// <summary>
        /// Builds the user and group lists the tree may offer and decides whether the assignee can
        /// change. It depends on the privilege flags that Load sets before calling it.
        /// </summary>
        private void LoadUsersAndGroups()
        {
            if (m_shownUserList == null)
            {
                m_shownUserList = new System.Collections.Generic.List<string>();
            }

            if (m_shownGroupList == null)
            {
                m_shownGroupList = new System.Collections.Generic.List<string>();
            }

            m_shownUserList.Clear();
            m_shownGroupList.Clear();

            m_bCanReassign = true;
            m_bBadAssignment = false;

            // With the assign-any privilege, every configured group and user is listed and
            // m_bCanReassign stays true.
            if (m_bCanAssignAnyStep == true)
            {
                // If they can reassign any step, show them everything
                foreach (IJTXUserGroup ipUserGroup in ConfigurationCache.GetGroups())
                {
                    m_shownGroupList.Add(ipUserGroup.Name);
                }
                foreach (KeyValuePair<string, IJTXUser> ipUserPair in ConfigurationCache.GetUsers())
                {
                    m_shownUserList.Add(ipUserPair.Value.FullName);
                }
            }
            else
            {
                // Check if the user can reassign this step
                bool bUserCanAssignToSelf = false;
                bool bUserCanAssignToUsersGroup = false;
                
                if (m_ipStep.AssignedType == jtxAssignmentType.jtxATUserName)
                {
                    // User names are compared case-insensitively, so an assignee stored as "abc"
                    // matches a current user named "ABC".
                    if (m_ipStep.AssignedTo.ToUpper() == ConfigurationCache.GetCurrentJTXUser().UserName.ToUpper())
                    {
                        bUserCanAssignToSelf = true;
                    }

                    // An assignee that is missing from the keys of the cached user dictionary
                    // marks the assignment as bad.
                    if (!ConfigurationCache.GetUsers().ContainsKey(m_ipStep.AssignedTo))
                    {
                        m_bBadAssignment = true;
                    }
                }
                else if (m_ipStep.AssignedType == jtxAssignmentType.jtxATGroupName)
                {
                    IJTXUserGroup ipUserGroup = m_ipDatabase.ConfigurationManager.GetUserGroup(m_ipStep.AssignedTo);
                    if (ipUserGroup != null)
                    {
                        IJTXUserSet ipUserSet = ipUserGroup.Users;
                        int nCount = ipUserSet.Count;
                        string sUser = ConfigurationCache.GetCurrentSystemUser();

                        // The loop stops at the first match. Unlike the user check above, this
                        // comparison is case-sensitive and uses the system user name.
                        for (int i=0; (i < nCount) && !bUserCanAssignToUsersGroup; ++i)
                        {
                            IJTXUser ipUser = ipUserSet[i];
                            if (ipUser.UserName == sUser)
                            {
                                bUserCanAssignToUsersGroup = true;
                            }
                        }
                    }
                    else
                    {
                        m_bBadAssignment = true;
                    }
                }

                // If they can assign to their groups or to themselves
                if (m_bHasGroupAssignment || m_bHasIndividualAssignment)
                {
                    // A bad assignment also unlocks the lists, in addition to the user's own step
                    // or a step held by one of their groups, so a dangling assignee can be
                    // replaced.
                    if (bUserCanAssignToSelf || bUserCanAssignToUsersGroup || m_bBadAssignment)
                    {
                        // Show all of the user's groups
                        foreach (IJTXUserGroup ipUserGroup in ConfigurationCache.GetUsersGroups())
                        {
                            m_shownGroupList.Add(ipUserGroup.Name);
                        }

                        // Show all the users in their groups or just the user
                        if (m_bHasGroupAssignment)
                        {
                            foreach (KeyValuePair<string, IJTXUser> ipUserPair in ConfigurationCache.GetUsersInUsersGroups())
                            {
                                m_shownUserList.Add(ipUserPair.Value.FullName);
                            }
                        }
                        else
                        {
                            m_shownUserList.Add(ConfigurationCache.GetCurrentJTXUser().FullName);
                        }
                    }
                    else
                    {
                        // The user cant reassign the step
                        m_bCanReassign = false;
                    }
                }
                else
                {
                    // Without any assignment privilege, the assignee cannot be changed.
                    m_bCanReassign = false;
                }
            }
			
			// Load the users and groups into the drop down tree
			assignmentTree.LoadItems(m_shownUserList, m_shownGroupList);
		}
        
        /// <summary>
        /// Copies the control values onto the step and saves them with Store; only the OK handler
        /// calls it.
        /// </summary>
        private void ApplyChanges()
        {
            IJTXStep4 ipStep4 = m_ipStep as IJTXStep4;
			// A locked tree may show no one in place of an assignee the user cannot reassign, so the
			// assignment is written only from a tree the user could change.
			if (assignmentTree.Enabled)
			{
				m_ipStep.AssignedType = assignmentTree.AssignmentType;
				m_ipStep.AssignedTo = assignmentTree.AssignedTo;
			}
			
            // Detail settings are written only if the details dialog was opened and its last
            // showing did not end in Cancel; otherwise the step keeps its current values for those
            // settings.
            if (m_stepPropsDetailsForm != null && m_stepPropsDetailsForm.DialogResult != DialogResult.Cancel)
			{
				m_ipStep.Async = m_stepPropsDetailsForm.Asynchronous;
				m_ipStep.AutoRun = m_stepPropsDetailsForm.AutoRun;
				m_ipStep.CanSpawnConcurrency = m_stepPropsDetailsForm.StartsConcurrency;
				ipStep4.StatusID = m_stepPropsDetailsForm.StatusID;
				ipStep4.DefaultPercComplete = m_stepPropsDetailsForm.PercentComplete;
				ipStep4.NotificationType = m_stepPropsDetailsForm.NotificationTypeGUID;

			}
			m_ipStep.CanSkip = checkBox_canSkip.Checked;
			m_ipStep.SelfCheck = checkBox_selfCheck.Checked;
			
			// The name is set through IJTXStep3, and the label is updated only after Store
			// returns, so a failing Store leaves StepLabel unchanged.
			IJTXStep3 ipStep3 = (IJTXStep3)m_ipStep;
			ipStep3.StepName = textbox_name.Text;

			m_ipStep.Store();
			
			m_sLabel = textbox_name.Text;
        }

        private void CheckEnabledControls()
        {
            // OK is enabled only while the name is non-empty, so a step cannot be saved with a
            // blank name.
            button_okay.Enabled = (textbox_name.Text.Length > 0);
        }

        #endregion

        #region Event Handlers

        private void button_okay_Click(object sender, EventArgs e)
        {
            ApplyChanges();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void button_cancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void button_details_Click(object sender, EventArgs e)
        {
            if (m_stepPropsDetailsForm == null)
            {
                m_stepPropsDetailsForm = new StepPropertiesDetailsForm(m_ipDatabase, m_ipStep, m_bEditable);
            }
            // Shown modally with this form as its owner; opening it again shows the same instance
            // with its earlier edits.
            m_stepPropsDetailsForm.ShowDialog(this);
        }

        private void StepPropertiesForm_Load(object sender, EventArgs e)
        {
            List<string> privileges = ConfigurationCache.GetPrivileges();
			
			// Read-only mode starts with OK disabled.
			button_okay.Enabled = m_bEditable;
			
			if (m_bStepAssignable == true)
			{
				// With privilege checking off, all three flags are true. With checking on and only
				// the group privilege held, only m_bHasGroupAssignment becomes true.
				m_bCanAssignAnyStep = !m_bCheckPrivileges ||
					privileges.Contains(Constants.PRIV_ASSIGN_ANY_STEP);
				
				m_bHasGroupAssignment = !m_bCheckPrivileges ||
					privileges.Contains(Constants.PRIV_GROUP_STEP_ASSIGN);
				
				m_bHasIndividualAssignment = !m_bCheckPrivileges ||
					privileges.Contains(Constants.PRIV_INDIVIDUAL_STEP_ASSIGN);

				// With no privilege, the group keeps the state SetEditMode gave it; the tree
				// itself is locked further down through m_bCanReassign.
				if (m_bCanAssignAnyStep || m_bHasGroupAssignment || m_bHasIndividualAssignment)
				{
					groupBox_assignment.Enabled = true;
				}
			}
			else
			{
                groupBox_assignment.Enabled = false;
			}

			// Must run after the flags above are set, because it reads them to decide which users
			// and groups to list.
			LoadUsersAndGroups();
			
			// Set the assignment in the drop down
			bool bAssigneeNotListed = false;
			// SetAssignment returns false when the step's current assignee is not among the loaded
			// items. The tree then falls back to no assignment, and bAssigneeNotListed records that
			// fallback.
			if (!assignmentTree.SetAssignment(m_ipStep.AssignedType, m_ipStep.AssignedTo))
			{	
				bAssigneeNotListed = true;
				assignmentTree.SetAssignment(jtxAssignmentType.jtxATNone, "");
			}
		
			// A bad assignment keeps the tree editable even when m_bCanReassign is false.
			if (!m_bCanReassign && !m_bBadAssignment)
            {				
                // For a locked tree whose assignee was not listed, the current assignee is still
                // shown as text: the group name, or the user's full name looked up from the user
                // name.
                if (bAssigneeNotListed)
                {
                    if (m_ipStep.AssignedType == jtxAssignmentType.jtxATGroupName)
                    {
                        assignmentTree.Text = m_ipStep.AssignedTo;
                    }
                    else
                    {
				        assignmentTree.Text = ConfigurationCache.GetFullnameFromUsername(m_ipStep.AssignedTo);
                    }
                }
				assignmentTree.Enabled = false;
            }
			
			checkBox_canSkip.Checked = m_ipStep.CanSkip;
			checkBox_selfCheck.Checked = m_ipStep.SelfCheck;
		
			// Get the description from the step type
			IJTXStepType ipStepType = m_ipDatabase.ConfigurationManager.GetStepTypeByID(m_ipStep.StepTypeID);
			// The description comes from the step's type, not from the step itself.
			textBox_description.Text = ipStepType.Description;
			
			textbox_name.Text = m_sLabel;
			// The name box stays visible in read-only mode but cannot be edited.
			textbox_name.ReadOnly = !m_bEditable;
        }
        
        private void textbox_name_TextChanged(object sender, EventArgs e)
        {
            CheckEnabledControls();
        }

        #endregion
    }
}
