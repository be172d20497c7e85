using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.JTX;

namespace ESRI.ArcGIS.JTXUI.Forms
{
	/// <summary>
	/// A drop-down that shows the groups and users a job or step can be assigned to as a tree.
	/// Users are shown by full name; AssignedTo gives the user name.
	/// </summary>
	public class JobAssignmentTreeDropDown : System.Windows.Forms.UserControl
	{
		public delegate void AssignmentChangedEventHandler();

		/// <summary>
		/// Raised when the user picks a group or a user from the tree.
		/// </summary>
		public event AssignmentChangedEventHandler AssignmentChanged;

		private TextBox m_txtAssignee;
		private Button m_btnDrop;
		private TreeView m_treeAssignees;
		private ToolStripDropDown m_dropDown;
		private ToolStripControlHost m_pHost;
		private TreeNode m_pGroupsNode;
		private TreeNode m_pUsersNode;
		private jtxAssignmentType m_eAssignmentType = jtxAssignmentType.jtxATNone;
		private string m_sAssignedTo = "";
		private TreeNode m_pAssigneeNode;

		public JobAssignmentTreeDropDown()
		{
			m_txtAssignee = new TextBox();
			m_txtAssignee.ReadOnly = true;
			m_txtAssignee.BackColor = SystemColors.Window;
			m_txtAssignee.Dock = DockStyle.Fill;
			m_txtAssignee.Click += new EventHandler(Drop_Click);

			m_btnDrop = new Button();
			m_btnDrop.Width = 20;
			m_btnDrop.Dock = DockStyle.Right;
			m_btnDrop.Click += new EventHandler(Drop_Click);
			m_btnDrop.Paint += new PaintEventHandler(btnDrop_Paint);

			m_treeAssignees = new TreeView();
			m_treeAssignees.HideSelection = false;
			m_treeAssignees.Font = Font;
			m_treeAssignees.Size = new Size(200, 200);
			m_treeAssignees.NodeMouseClick += new TreeNodeMouseClickEventHandler(treeAssignees_NodeMouseClick);
			m_treeAssignees.KeyDown += new KeyEventHandler(treeAssignees_KeyDown);
			m_pGroupsNode = m_treeAssignees.Nodes.Add("Groups");
			m_pUsersNode = m_treeAssignees.Nodes.Add("Users");

			m_pHost = new ToolStripControlHost(m_treeAssignees);
			m_pHost.AutoSize = false;
			m_pHost.Margin = Padding.Empty;
			m_dropDown = new ToolStripDropDown();
			m_dropDown.Padding = Padding.Empty;
			m_dropDown.Items.Add(m_pHost);

			Controls.Add(m_txtAssignee);
			Controls.Add(m_btnDrop);
			Size = new Size(200, 21);
		}

		public jtxAssignmentType AssignmentType
		{
			get { return m_eAssignmentType; }
		}

		/// <summary>
		/// The group name, or the user name (not the full name shown) of the assignee.
		/// </summary>
		public string AssignedTo
		{
			get { return m_sAssignedTo; }
		}

		public override string Text
		{
			get { return m_txtAssignee != null ? m_txtAssignee.Text : base.Text; }
			set
			{
				if (m_txtAssignee != null)
					m_txtAssignee.Text = value;
				else
					base.Text = value;
			}
		}

		/// <summary>
		/// Fills the tree with the users (by full name) and the groups that can be chosen.
		/// </summary>
		public void LoadItems(List<string> pUserFullNames, List<string> pGroupNames)
		{
			m_pGroupsNode.Nodes.Clear();
			m_pUsersNode.Nodes.Clear();
			m_pAssigneeNode = null;
			foreach (string sGroup in pGroupNames)
				m_pGroupsNode.Nodes.Add(sGroup).Tag = sGroup;
			foreach (string sFullName in pUserFullNames)
			{
				string sUserName = sFullName;
				foreach (KeyValuePair<string, IJTXUser> pPair in ConfigurationCache.GetUsers())
				{
					if (pPair.Value.FullName == sFullName)
					{
						sUserName = pPair.Key;
						break;
					}
				}
				m_pUsersNode.Nodes.Add(sFullName).Tag = sUserName;
			}
			m_treeAssignees.ExpandAll();
		}

		/// <summary>
		/// Shows the given assignee. Returns false, changing nothing, when a user or group is not
		/// among the loaded items; any other assignment type clears the assignee.
		/// </summary>
		public bool SetAssignment(jtxAssignmentType eType, string sName)
		{
			TreeNode pNode = null;
			if (eType == jtxAssignmentType.jtxATGroupName || eType == jtxAssignmentType.jtxATUserName)
			{
				TreeNode pFolder = (eType == jtxAssignmentType.jtxATGroupName) ? m_pGroupsNode : m_pUsersNode;
				foreach (TreeNode pChild in pFolder.Nodes)
				{
					if (string.Equals((string)pChild.Tag, sName, StringComparison.OrdinalIgnoreCase))
						pNode = pChild;
				}
				if (pNode == null)
					return false;
			}
			m_eAssignmentType = eType;
			m_sAssignedTo = pNode != null ? (string)pNode.Tag : "";
			m_txtAssignee.Text = pNode != null ? pNode.Text : "";
			m_pAssigneeNode = pNode;
			return true;
		}

		private void Choose(TreeNode pNode)
		{
			if (pNode == null || pNode.Parent == null)
				return;
			m_dropDown.Close();
			SetAssignment(pNode.Parent == m_pGroupsNode ? jtxAssignmentType.jtxATGroupName : jtxAssignmentType.jtxATUserName,
				(string)pNode.Tag);
			if (AssignmentChanged != null)
				AssignmentChanged();
		}

		private void Drop_Click(object sender, EventArgs e)
		{
			// The tree is sized before its host, or the host places it off its top.
			m_treeAssignees.Size = new Size(Math.Max(Width, 160), 200);
			m_pHost.Size = m_treeAssignees.Size;
			m_dropDown.Show(this, new Point(0, Height));
			m_treeAssignees.SelectedNode = m_pAssigneeNode;
			m_treeAssignees.Focus();
		}

		private void btnDrop_Paint(object sender, PaintEventArgs e)
		{
			int x = m_btnDrop.Width / 2, y = m_btnDrop.Height / 2;
			Brush pBrush = m_btnDrop.Enabled ? SystemBrushes.ControlText : SystemBrushes.GrayText;
			e.Graphics.FillPolygon(pBrush, new Point[] { new Point(x - 4, y - 2), new Point(x + 4, y - 2), new Point(x, y + 2) });
		}

		private void treeAssignees_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			Choose(e.Node);
		}

		private void treeAssignees_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
				Choose(m_treeAssignees.SelectedNode);
		}
	}
}
