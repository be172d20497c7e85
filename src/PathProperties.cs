/*
 * Provides a modal dialog that edits one workflow path: its name, whether it is a default path or
 * one limited to a list of return codes, its assignment and its status. A caller sets PathObject
 * first, which fills the name, checkbox and code list from the path. It then calls ShowProperties,
 * which loads statuses, users and groups, clears Modified and shows the dialog. Control event
 * handlers set Modified as the user edits. On OK, cmdOK_Click writes the values back into the same
 * path object, and ShowProperties reports true only when OK succeeded and something changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTXUI.Properties;

namespace ESRI.ArcGIS.JTXUI
{
  using JTXUI.Forms;

  internal class PathProperties : Form
  {
    /// <summary>
    /// Read by cmdOK_Click; when false, OK shows a privilege message and writes nothing to the
    /// path.
    /// </summary>
    private bool m_bCanUpdate;
    /// <summary>
    /// The path being edited, set through PathObject; ShowProperties reads it, so PathObject must
    /// be set first.
    /// </summary>
    private Path m_pPath;
    /// <summary>
    /// Refilled on each LoadUsersAndGroups call with user full names and group names, which are
    /// handed to the assignment tree.
    /// </summary>
    private List<String> m_shownUserList;
    private List<String> m_shownGroupList;
    private CheckBox chkDefault;
    private ListBox lstRetCodes;
    private Button AddAddRetCode;
    private Label label1;
    private GroupBox fraRetCodes;
    private Button ButtonRemoveRetCode;
    private Button cmdOK;
    private Button cmdCancel;
    private GroupBox grpProfile;
    private TextBox txtPathName;
    private Label lblPathName;
    private NumericUpDown numReturnCode;
    /// <summary>
    /// Set to false only when OK finishes without an exception; Cancel or closing the window leaves
    /// it true.
    /// </summary>
    public bool Cancelled = true;
    /// <summary>
    /// Set by every edit handler, including handlers raised while the dialog fills itself;
    /// cmdOK_Click copies assignment and status only when it is set.
    /// </summary>
    public bool Modified;
    private GroupBox groupBox1;
    private JobAssignmentTreeDropDown assignmentTree;
    private Label label2;
    private System.Windows.Forms.ComboBox comboBox_workflowStatus;
    private System.Windows.Forms.Label label3;
    private Container components;

    public PathProperties(bool bCanUpdate)
    {
      InitializeComponent();
      m_bCanUpdate = bCanUpdate;
    }

    /// <summary>
    /// The path name, default flag and return-code controls follow editable, while the assignment
    /// and status controls follow bIsConfig separately.
    /// </summary>
    public void SetEditable(bool editable, bool bIsConfig)
    {
      txtPathName.Enabled = editable;
      chkDefault.Enabled = editable;
      AddAddRetCode.Enabled = editable;
      ButtonRemoveRetCode.Enabled = editable;
      numReturnCode.Enabled = editable;
      lstRetCodes.Enabled = editable;

      assignmentTree.Enabled = bIsConfig;
      comboBox_workflowStatus.Enabled = bIsConfig;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// The return-code frame follows the checkbox state that PathObject already loaded.
    /// </summary>
    public bool ShowProperties(IWin32Window owner)
    {
      fraRetCodes.Enabled = chkDefault.Checked;

      LoadStatuses((int)m_pPath.StatusID);
      LoadUsersAndGroups();
      assignmentTree.SetAssignment(m_pPath.AssignedType, m_pPath.AssignedTo);
      // Reset after loading, since selecting the path's status raises the change handler.
      Modified = false;

      // These values are set after InitializeComponent applied the resource layout, so they are
      // the size and button positions actually shown.
      this.Width = 360;
      this.Height = 440;

      this.cmdOK.Location = new System.Drawing.Point(192, 372);
      this.cmdCancel.Location = new System.Drawing.Point(270, 372);      
      
      ShowDialog(owner);

      // Example: OK after editing only the name returns true; OK with no change, or Cancel after
      // edits, returns false.
      return ((!Cancelled) && Modified);
    }

    /// <summary>
    /// Wires the change handlers and applies resources; the return code spinner is limited to -1000
    /// through 1000, with the negative bound encoded by the sign bit in the decimal's flags word.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PathProperties));
      this.chkDefault = new System.Windows.Forms.CheckBox();
      this.lstRetCodes = new System.Windows.Forms.ListBox();
      this.AddAddRetCode = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.fraRetCodes = new System.Windows.Forms.GroupBox();
      this.numReturnCode = new System.Windows.Forms.NumericUpDown();
      this.ButtonRemoveRetCode = new System.Windows.Forms.Button();
      this.cmdOK = new System.Windows.Forms.Button();
      this.cmdCancel = new System.Windows.Forms.Button();
      this.grpProfile = new System.Windows.Forms.GroupBox();
      this.txtPathName = new System.Windows.Forms.TextBox();
      this.lblPathName = new System.Windows.Forms.Label();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.label3 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.comboBox_workflowStatus = new System.Windows.Forms.ComboBox();
      this.assignmentTree = new ESRI.ArcGIS.JTXUI.Forms.JobAssignmentTreeDropDown();
      this.fraRetCodes.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numReturnCode)).BeginInit();
      this.grpProfile.SuspendLayout();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // chkDefault
      // 
      resources.ApplyResources(this.chkDefault, "chkDefault");
      this.chkDefault.Name = "chkDefault";
      this.chkDefault.CheckedChanged += new System.EventHandler(this.chkDefault_CheckedChanged);
      // 
      // lstRetCodes
      // 
      resources.ApplyResources(this.lstRetCodes, "lstRetCodes");
      this.lstRetCodes.Name = "lstRetCodes";
      // 
      // AddAddRetCode
      // 
      resources.ApplyResources(this.AddAddRetCode, "AddAddRetCode");
      this.AddAddRetCode.Name = "AddAddRetCode";
      this.AddAddRetCode.Click += new System.EventHandler(this.AddAddRetCode_Click);
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // fraRetCodes
      // 
      this.fraRetCodes.Controls.Add(this.numReturnCode);
      this.fraRetCodes.Controls.Add(this.ButtonRemoveRetCode);
      this.fraRetCodes.Controls.Add(this.lstRetCodes);
      this.fraRetCodes.Controls.Add(this.AddAddRetCode);
      this.fraRetCodes.Controls.Add(this.label1);
      resources.ApplyResources(this.fraRetCodes, "fraRetCodes");
      this.fraRetCodes.Name = "fraRetCodes";
      this.fraRetCodes.TabStop = false;
      // 
      // numReturnCode
      // 
      resources.ApplyResources(this.numReturnCode, "numReturnCode");
      this.numReturnCode.Maximum = new decimal(new int[] {
                                                           1000,
                                                           0,
                                                           0,
                                                           0});
      this.numReturnCode.Minimum = new decimal(new int[] {
                                                           1000,
                                                           0,
                                                           0,
                                                           -2147483648});
      this.numReturnCode.Name = "numReturnCode";
      // 
      // ButtonRemoveRetCode
      // 
      resources.ApplyResources(this.ButtonRemoveRetCode, "ButtonRemoveRetCode");
      this.ButtonRemoveRetCode.Name = "ButtonRemoveRetCode";
      this.ButtonRemoveRetCode.Click += new System.EventHandler(this.ButtonRemoveRetCode_Click);
      // 
      // cmdOK
      // 
      resources.ApplyResources(this.cmdOK, "cmdOK");
      this.cmdOK.Name = "cmdOK";
      this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
      // 
      // cmdCancel
      // 
      this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      resources.ApplyResources(this.cmdCancel, "cmdCancel");
      this.cmdCancel.Name = "cmdCancel";
      this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
      // 
      // grpProfile
      // 
      this.grpProfile.Controls.Add(this.txtPathName);
      this.grpProfile.Controls.Add(this.lblPathName);
      this.grpProfile.Controls.Add(this.chkDefault);
      resources.ApplyResources(this.grpProfile, "grpProfile");
      this.grpProfile.Name = "grpProfile";
      this.grpProfile.TabStop = false;
      // 
      // txtPathName
      // 
      resources.ApplyResources(this.txtPathName, "txtPathName");
      this.txtPathName.Name = "txtPathName";
      this.txtPathName.TextChanged += new System.EventHandler(this.txtPathName_TextChanged);
      // 
      // lblPathName
      // 
      resources.ApplyResources(this.lblPathName, "lblPathName");
      this.lblPathName.Name = "lblPathName";
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.label3);
      this.groupBox1.Controls.Add(this.label2);
      this.groupBox1.Controls.Add(this.comboBox_workflowStatus);
      this.groupBox1.Controls.Add(this.assignmentTree);
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // comboBox_workflowStatus
      // 
      this.comboBox_workflowStatus.FormattingEnabled = true;
      resources.ApplyResources(this.comboBox_workflowStatus, "comboBox_workflowStatus");
      this.comboBox_workflowStatus.Name = "comboBox_workflowStatus";
      this.comboBox_workflowStatus.SelectedIndexChanged += new System.EventHandler(this.comboBox_workflowStatus_SelectedIndexChanged);
      // 
      // assignmentTree
      // 
      resources.ApplyResources(this.assignmentTree, "assignmentTree");
	    this.assignmentTree.Name = "assignmentTree";
	    this.assignmentTree.AssignmentChanged += new ArcGIS.JTXUI.Forms.JobAssignmentTreeDropDown.AssignmentChangedEventHandler(this.assignmentTree_AssignmentChanged);
      // 
      // PathProperties
      // 
      this.AcceptButton = this.cmdOK;
      resources.ApplyResources(this, "$this");
      this.CancelButton = this.cmdCancel;
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this.grpProfile);
      this.Controls.Add(this.cmdCancel);
      this.Controls.Add(this.cmdOK);
      this.Controls.Add(this.fraRetCodes);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "PathProperties";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.fraRetCodes.ResumeLayout(false);
      this.fraRetCodes.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.numReturnCode)).EndInit();
      this.grpProfile.ResumeLayout(false);
      this.grpProfile.PerformLayout();
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.ResumeLayout(false);

    }

    /// <summary>
    /// Checked means the path uses return codes rather than being default, so the code frame is
    /// enabled only while it is checked.
    /// </summary>
    private void chkDefault_CheckedChanged(Object sender, EventArgs e)
    {
      fraRetCodes.Enabled = chkDefault.Checked;
      Modified = true;
    }

    private void AddAddRetCode_Click(Object sender, EventArgs e)
    {
      Modified = true;
      // Duplicate codes are ignored, but Modified is set even then. Items loaded by PathObject are
      // strings and items added here are ints, so each item's text is parsed before comparing.
      int iValue = (int)numReturnCode.Value;

      for (int iIndex = 0; iIndex < lstRetCodes.Items.Count; iIndex++)
      {
        int iExisting = int.Parse(lstRetCodes.Items[iIndex].ToString());
        if (iValue == iExisting)
          return;
      }
      lstRetCodes.Items.Add(iValue);
    }

    private void ButtonRemoveRetCode_Click(Object sender, EventArgs e)
    {
      Modified = true;
      // Modified is set even when nothing is selected and nothing is removed.
      if (lstRetCodes.SelectedIndex < 0)
        return;
      lstRetCodes.Items.RemoveAt(lstRetCodes.SelectedIndex);
    }

    private void cmdOK_Click(Object sender, EventArgs e)
    {
      try
      {
        // Returning here keeps the dialog open with Cancelled still true, and the path unchanged.
        if (!m_bCanUpdate)
        {
          MessageBox.Show(Resources.InsufficientPrivilege);
          return;
        }

        // The name is written on every OK that passes the privilege check, even when Modified is
        // false.
        m_pPath.SetPathName(txtPathName.Text);

        if (Modified)
        {
          m_pPath.AssignedType = assignmentTree.AssignmentType;
          m_pPath.AssignedTo = assignmentTree.AssignedTo;

          // Status is written only when a selected entry has non-empty text; otherwise the path
          // keeps its status.
          if (comboBox_workflowStatus.SelectedItem != null && !String.IsNullOrEmpty(comboBox_workflowStatus.SelectedItem.ToString()))
            m_pPath.StatusID = ((StatusEntry)comboBox_workflowStatus.SelectedItem).Status.ID;
        }

        // An empty code list makes the path default whatever the checkbox says, and no codes are
        // written.
        if (lstRetCodes.Items.Count == 0)
        {
          m_pPath.Default = true;
          Cancelled = false;
          DialogResult = DialogResult.OK;
          Hide();
          return;
        }

        // The checkbox is inverted: checked with codes listed gives Default false, and the listed
        // codes replace the path's values; unchecked gives Default true and leaves the stored
        // codes untouched.
        m_pPath.Default = !chkDefault.Checked;
        if (m_pPath.Default == false)
        {
          int[] aryRetCodes = new int[lstRetCodes.Items.Count];

          for (int iIndex = 0; iIndex < lstRetCodes.Items.Count; iIndex++)
          {
            aryRetCodes[iIndex] = int.Parse(lstRetCodes.Items[iIndex].ToString());
          }
          
          m_pPath.SetValues(aryRetCodes);
        }
        
        Cancelled = false;
        DialogResult = DialogResult.OK;
        Hide();
      }
      catch (Exception ex)
      {
        // Any failure, including a list item that does not parse as a number, shows the message
        // and leaves the dialog open with Cancelled true; steps done before the failure stay
        // applied to the path.
        MessageBox.Show(ex.Message);
      }
    }

    private void cmdCancel_Click(Object sender, EventArgs e)
    {
      // Cancelled is not touched, so ShowProperties returns false.
      Hide();
    }

    private void txtPathName_TextChanged(Object sender, EventArgs e)
    {
      this.Modified = true;
    }

    public Path PathObject
    {
      get
      {
        return m_pPath;
      }
      set
      {
        // Setting the checkbox may raise chkDefault_CheckedChanged and set Modified;
        // ShowProperties clears it later.
        m_pPath = value;
        int[] aryRetCodes = m_pPath.GetValues();
        lstRetCodes.Items.Clear();
        if (m_pPath.Default)
        {
          chkDefault.Checked = false;
        }
        else
        {
          chkDefault.Checked = true;
          for (int iIndex = 0; iIndex < aryRetCodes.Length; iIndex++)
          {
            lstRetCodes.Items.Add(aryRetCodes[iIndex].ToString());
          }
        }

        txtPathName.Text = m_pPath.GetPathName();
      }
    }
    
    /// <summary>
    /// Adds a blank entry first, then one entry per cached status, selecting the entry whose ID
    /// equals currentStatus; with no match nothing is selected.
    /// </summary>
    private void LoadStatuses(int currentStatus)
    {
      Dictionary<String, IJTXStatus> statuses = ConfigurationCache.GetStatuses();
      IEnumerator<IJTXStatus> enumerator = statuses.Values.GetEnumerator();
      enumerator.Reset();

      comboBox_workflowStatus.Items.Clear();
      comboBox_workflowStatus.Items.Add(new StatusEntry(null));
      while (enumerator.MoveNext())
      {
        int itemNumber = comboBox_workflowStatus.Items.Add(new StatusEntry(enumerator.Current));
        if (enumerator.Current.ID == currentStatus)
          comboBox_workflowStatus.SelectedIndex = itemNumber;
      }
    }

    private void LoadUsersAndGroups()
    {
      // The lists are created on first use and cleared on each call, so repeated calls don't
      // accumulate names.
      if (m_shownUserList == null)
        m_shownUserList = new List<string>();
      if (m_shownGroupList == null)
        m_shownGroupList = new List<string>();
      
      m_shownUserList.Clear();
      m_shownGroupList.Clear();

      List<IJTXUserGroup> groups = ConfigurationCache.GetGroups();
      foreach (IJTXUserGroup group in groups)
      {
          m_shownGroupList.Add(group.Name);
      }

      Dictionary<String, IJTXUser> users = ConfigurationCache.GetUsers();
      foreach (KeyValuePair<String, IJTXUser> pair in users)
      {
          m_shownUserList.Add(pair.Value.FullName);
      }
      assignmentTree.LoadItems(m_shownUserList, m_shownGroupList);
    }

    private void assignmentTree_AssignmentChanged()
    {
      this.Modified = true;
    }

    private void comboBox_workflowStatus_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.Modified = true;
    }
  }
}
