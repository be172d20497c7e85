/*
 * Dialog that works out on load which users and groups the current user may assign the step to,
 * and whether assignment is allowed at all. It reads privileges and group lists from
 * ConfigurationCache, so Load must have run first. It fills the assignment drop-down and
 * preselects the step's current assignee. When assignment is not allowed, it locks the drop-down
 * but still shows that assignee's name. OK writes the chosen assignment type and name onto the
 * step and stores it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.Utilities;
using ESRI.ArcGIS.JTXUI.Forms;

namespace ESRI.ArcGIS.JTXUI.JTXShared
{
	/// <summary>
	/// Assigns one step to a user or a group, offering the assignees the current user's privileges
	/// allow, as the step properties dialog does. OK stores the assignment on the step.
	/// </summary>
	public class AssignStep : System.Windows.Forms.Form
	{
		private Label label_step;
		private Label label_assignTo;
		private JobAssignmentTreeDropDown assignmentTree;
		private Button button_okay;
		private Button button_cancel;

		private IJTXDatabase m_ipDatabase;
		private IJTXStep m_ipStep;
		/// <summary>
		/// Takes part only in the final assignable test; it does not change which users and groups
		/// are listed.
		/// </summary>
		private bool m_bAllowEdit;
		private bool m_bCheckPrivileges;
		private bool m_bReadyToWork;

		/// <summary>
		/// bCheckPrivileges set to false grants all assignment privileges. Nothing can be assigned
		/// unless bReadyToWork; bAllowEdit opens the assignment as the edit mode of the step
		/// properties dialog does.
		/// </summary>
		public AssignStep(IJTXDatabase ipDatabase, IJTXStep ipStep, bool bAllowEdit, bool bCheckPrivileges, bool bReadyToWork)
		{
			InitializeComponent();
			m_ipDatabase = ipDatabase;
			m_ipStep = ipStep;
			m_bAllowEdit = bAllowEdit;
			m_bCheckPrivileges = bCheckPrivileges;
			m_bReadyToWork = bReadyToWork;
		}

		public IJTXStep Step
		{
			get { return m_ipStep; }
		}

		private void InitializeComponent()
		{
			label_step = new Label();
			label_step.Location = new Point(12, 12);
			label_step.Size = new Size(300, 15);

			label_assignTo = new Label();
			label_assignTo.Text = "Assign to:";
			label_assignTo.Location = new Point(12, 40);
			label_assignTo.Size = new Size(70, 15);

			assignmentTree = new JobAssignmentTreeDropDown();
			assignmentTree.Location = new Point(86, 37);
			assignmentTree.Size = new Size(226, 21);
			assignmentTree.AssignmentChanged += new JobAssignmentTreeDropDown.AssignmentChangedEventHandler(assignmentTree_AssignmentChanged);

			button_okay = new Button();
			button_okay.Text = "OK";
			button_okay.Location = new Point(156, 72);
			button_okay.Size = new Size(75, 23);
			button_okay.Click += new EventHandler(button_okay_Click);

			button_cancel = new Button();
			button_cancel.Text = "Cancel";
			button_cancel.Location = new Point(237, 72);
			button_cancel.Size = new Size(75, 23);
			button_cancel.DialogResult = DialogResult.Cancel;

			Controls.Add(label_step);
			Controls.Add(label_assignTo);
			Controls.Add(assignmentTree);
			Controls.Add(button_okay);
			Controls.Add(button_cancel);
			AcceptButton = button_okay;
			CancelButton = button_cancel;
			ClientSize = new Size(324, 107);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = Properties.Resources.CaptionAssignStep;
			Load += new EventHandler(AssignStep_Load);
		}

		private void AssignStep_Load(object sender, EventArgs e)
		{
			// Casts the step to IJTXStepType to read its name; the label reads, for example, "Edit
			// data (2)".
			label_step.Text = ((IJTXStepType)m_ipStep).Name + " (" + m_ipStep.StepID.ToString() + ")";

			List<string> privileges = ConfigurationCache.GetPrivileges();
			// With bCheckPrivileges false, all three flags are true, so every configured group and
			// user is offered.
			bool bCanAssignAnyStep = !m_bCheckPrivileges || privileges.Contains(Constants.PRIV_ASSIGN_ANY_STEP);
			bool bHasGroupAssignment = !m_bCheckPrivileges || privileges.Contains(Constants.PRIV_GROUP_STEP_ASSIGN);
			bool bHasIndividualAssignment = !m_bCheckPrivileges || privileges.Contains(Constants.PRIV_INDIVIDUAL_STEP_ASSIGN);
			IJTXUser ipCurrentUser = ConfigurationCache.GetCurrentJTXUser();

			List<string> shownUserList = new List<string>();
			List<string> shownGroupList = new List<string>();
			bool bCanReassign = true;
			bool bBadAssignment = false;

			if (bCanAssignAnyStep)
			{
				foreach (IJTXUserGroup ipUserGroup in ConfigurationCache.GetGroups())
					shownGroupList.Add(ipUserGroup.Name);
				foreach (KeyValuePair<string, IJTXUser> ipUserPair in ConfigurationCache.GetUsers())
					shownUserList.Add(ipUserPair.Value.FullName);
			}
			else
			{
				// The user may reassign a step assigned to him or to one of his groups, or one
				// whose assignee no longer exists.
				bool bUserCanReassign = false;
				if (m_ipStep.AssignedType == jtxAssignmentType.jtxATUserName)
				{
					// User names are compared case-insensitively here. An assignee missing from
					// the cache marks the assignment bad, which still allows reassignment.
					bUserCanReassign = ipCurrentUser != null && m_ipStep.AssignedTo.ToUpper() == ipCurrentUser.UserName.ToUpper();
					bBadAssignment = !ConfigurationCache.GetUsers().ContainsKey(m_ipStep.AssignedTo);
				}
				else if (m_ipStep.AssignedType == jtxAssignmentType.jtxATGroupName)
				{
					IJTXUserGroup ipUserGroup = m_ipDatabase.ConfigurationManager.GetUserGroup(m_ipStep.AssignedTo);
					if (ipUserGroup != null)
					{
						IJTXUserSet ipUserSet = ipUserGroup.Users;
						for (int i = 0; i < ipUserSet.Count; ++i)
							bUserCanReassign |= ipUserSet[i].UserName == ConfigurationCache.GetCurrentSystemUser();
					}
					else
					{
						bBadAssignment = true;
					}
				}

				// With only individual rights, the user is offered his own groups and himself.
				// Group rights add every member of his groups.
				if ((bHasGroupAssignment || bHasIndividualAssignment) && (bUserCanReassign || bBadAssignment))
				{
					foreach (IJTXUserGroup ipUserGroup in ConfigurationCache.GetUsersGroups())
						shownGroupList.Add(ipUserGroup.Name);
					if (bHasGroupAssignment)
					{
						foreach (KeyValuePair<string, IJTXUser> ipUserPair in ConfigurationCache.GetUsersInUsersGroups())
							shownUserList.Add(ipUserPair.Value.FullName);
					}
					else if (ipCurrentUser != null)
					{
						shownUserList.Add(ipCurrentUser.FullName);
					}
				}
				else
				{
					// Neither a right to reassign nor a bad assignment: the lists stay empty and
					// the drop-down is locked below.
					bCanReassign = false;
				}
			}
			assignmentTree.LoadItems(shownUserList, shownGroupList);

			bool bAssigneeNotListed = false;
			// Returns false when the step's assignee is not among the loaded items, for example a
			// user outside the current user's groups; the selection is then cleared.
			if (!assignmentTree.SetAssignment(m_ipStep.AssignedType, m_ipStep.AssignedTo))
			{
				bAssigneeNotListed = true;
				assignmentTree.SetAssignment(jtxAssignmentType.jtxATNone, "");
			}

			// Nothing is assignable unless the job is ready to work. For example, with
			// bReadyToWork true and bCheckPrivileges false, every flag is true and the drop-down
			// is enabled.
			bool bAssignable = m_bReadyToWork && (m_bAllowEdit || bCanAssignAnyStep || bHasGroupAssignment || bHasIndividualAssignment)
				&& (bCanReassign || bBadAssignment);
			// A locked tree still shows the current assignee when it is not among the items.
			if (!bAssignable && bAssigneeNotListed)
			{
				if (m_ipStep.AssignedType == jtxAssignmentType.jtxATGroupName)
					assignmentTree.Text = m_ipStep.AssignedTo;
				else if (m_ipStep.AssignedType == jtxAssignmentType.jtxATUserName)
					assignmentTree.Text = ConfigurationCache.GetFullnameFromUsername(m_ipStep.AssignedTo);
			}
			// Enabled is part of the OK rule, so a locked drop-down also keeps OK disabled.
			assignmentTree.Enabled = bAssignable;
			CheckEnabledControls();
		}

		private void CheckEnabledControls()
		{
			// A choice left empty keeps OK disabled.
			button_okay.Enabled = assignmentTree.Enabled && assignmentTree.AssignedTo.Length > 0;
		}

		private void assignmentTree_AssignmentChanged()
		{
			CheckEnabledControls();
		}

		private void button_okay_Click(object sender, EventArgs e)
		{
			// OK is enabled only while the drop-down names an assignee, so an empty name is never
			// stored.
			m_ipStep.AssignedType = assignmentTree.AssignmentType;
			m_ipStep.AssignedTo = assignmentTree.AssignedTo;
			m_ipStep.Store();
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
