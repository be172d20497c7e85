/*
 * Holds the panel state that toolbar commands read and the diagram edits those commands perform,
 * and answers the workflow execution's callbacks. Selecting in the diagram recomputes the cached
 * Can…CurrentStep flags from the loaded job. A timer polls each command's Enabled through
 * m_toolMap, and colour pickers route chosen colours back to their commands. Layout and colour
 * edits mark the workflow modified and redraw the diagram. Step execution callbacks suspend and
 * resume the application around visible steps, report errors, open any file a step returns, and
 * raise the job events.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.TomSawyer;
using ESRI.ArcGIS.JTX.AxTomSawyer;
using ESRI.ArcGIS.JTX.Utilities;
using ESRI.ArcGIS.JTXUI.Properties;

using Infragistics.Win.UltraWinToolbars;
using ESRI.ArcGIS.JTXUI.WorkflowCommands;

namespace ESRI.ArcGIS.JTXUI
{
  public partial class subpanelWorkflow : System.Windows.Forms.UserControl, IJTXJobPanel, IJTXWorkflowExecutionCaller, IJTXWorkflowPanel
  {
    #region property

    /// <summary>
    /// Maps the execution's current step IDs to step objects from the current configuration, in the
    /// order the execution returns them. It returns null, not an empty list, when there is no
    /// execution, so callers must test for null.
    /// </summary>
    public List<IJTXStep> GetCurrentSteps()
    {
      if (CurrentWorkflowExecution == null)
        return null;

      List<IJTXStep> listSteps = new List<IJTXStep>();
      int[] iStepIDs = CurrentWorkflowExecution.GetCurrentSteps();
      for (int i = 0; i < iStepIDs.Length; i++)
      {
        IJTXStep pStep = CurrentWorkflowConfiguration.GetStep(iStepIDs[i]);
        listSteps.Add(pStep);
      }
      return listSteps;
    }

    /// <summary>
    /// Used by the "ToolbarRefreshTimer" to turn on and off UI toolbar buttons appropriately
    /// </summary>
    public bool CanUpdate
    {
      get
      {
        // A loaded job allows updates only if it is not assigned to others, its stage is not
        // disabled and it has no holds; a job on hold gives false even for its assignee. Without a
        // job, editing a job type or workflow always allows updates, and with nothing loaded
        // nothing does.
        if (m_jobCache.IsJobCached)
        {
          return (!AssignedToOthers &&
            (m_jobCache.CachedJob.Stage != jtxJobStage.jtxJobStageDisabled) &&
            !m_bHasHolds);
        }
        else if ((m_pJobType != null) || (m_pWorkflow != null))
        {
          return true;
        }
        return false;
      }
    }

    /// <summary>
    /// For a job, both the manage-workflow privilege and an assignment other than unassigned are
    /// needed. Stage and holds are not checked here, so commands combine this with CanUpdate.
    /// </summary>
    internal bool CanManageWorkflow
    {
      get
      {
        //We are editing job type or a workflow all the time.
        if ((m_pJobType != null) || (m_pWorkflow != null))
          return true;

        //In the cached job case...
        else if (m_jobCache.IsJobCached)
          return (ConfigurationCache.CurrentUserHasPrivilege(Constants.PRIV_MANAGE_WORKFLOW) &&
            (m_jobCache.CachedJob.AssignedType != jtxAssignmentType.jtxAssignmentTypeUnassigned));
        else
          return false;
      }
    }

    internal int SelectedNodeCount
    {
      get
      {
        // Reads the diagram's live selection on every call; nothing is cached.
        var selectedNodesArray = tsWorkflow.selectedGraph.selectedNodeList();
        return selectedNodesArray.length;
      }
    }

    /// <summary>
    /// Returns the flag recomputed in tsWorkflow_postSelect, so it reflects the job as of the last
    /// diagram selection.
    /// </summary>
    public bool CanRunCurrentStep
    {
      get
      {
        return m_bCanExecuteCurrent;
      }
    }

    public bool CanCheckCurrentStep
    {
      get
      {
        // When procedural steps must be started before they are checked, checking is refused while
        // the step can still be started. If start and check are both possible the result is false;
        // once started (start false), check follows its own flag.
        if (ConfigurationCache.RequireCheckStartProceduralStep)
          return (!m_bCanStartCurrent && m_bCanCheckCurrent);
        return m_bCanCheckCurrent;
      }
    }

    public bool CanStartCurrentStep
    {
      get
      {
        return m_bCanStartCurrent;
      }
    }

    public bool CanAutoRunCurrentStep
    {
      get
      {
        return m_bCanAutoRunCurrent;
      }
    }

    private bool CanAutoRunCurrent(IJTXJob pJob)
    {
      var workflow = CurrentWorkflowConfiguration;
      if (workflow == null)
        return false;

      // Only a positive ID counts as a current step; zero or less gives false.
      int iCurrentStepID = GetCurrentStep();
      if (iCurrentStepID > 0)
      {
        // The step is read through the job itself cast to a workflow configuration, and its
        // AutoRun setting is the result.
        IJTXWorkflowConfiguration pWF = (IJTXWorkflowConfiguration)pJob;
        IJTXStep pCurrentStep = pWF.GetStep(iCurrentStepID);
        return pCurrentStep.AutoRun;
      }
      return false;
    }

    internal void DistributeSelectedStepsVertically()
    {
      var selectedNodesArray = tsWorkflow.selectedGraph.selectedNodeList();
      LayoutTools.DistributeStepsVertically(selectedNodesArray);
      // Marking the workflow modified makes the layout change count as unsaved; invalidate(true)
      // then redraws the moved steps.
      m_bWorkflowModified = true;
      tsWorkflow.invalidate(true);
    }

    internal void DistributeSelectedStepsHorizontally()
    {
      var selectedNodesArray = tsWorkflow.selectedGraph.selectedNodeList();
      LayoutTools.DistributeStepsHorizontally(selectedNodesArray);
      m_bWorkflowModified = true;
      tsWorkflow.invalidate(true);
    }

    internal void AlignSelectedSteps(jtxWorkflowAlignment eAlign)
    {

      var selectedNodesArray = tsWorkflow.selectedGraph.selectedNodeList();

      // An alignment value not listed here moves nothing, yet the workflow is still marked
      // modified below.
      switch (eAlign)
      {
        case jtxWorkflowAlignment.jtxWorkflowAlignLeft:
          LayoutTools.AlignStepsLeft(selectedNodesArray);
          break;
        case jtxWorkflowAlignment.jtxWorkflowAlignRight:
          LayoutTools.AlignStepsRight(selectedNodesArray);
          break;
        case jtxWorkflowAlignment.jtxWorkflowAlignTop:
          LayoutTools.AlignStepsTop(selectedNodesArray);
          break;
        case jtxWorkflowAlignment.jtxWorkflowAlignBottom:
          LayoutTools.AlignStepsBottom(selectedNodesArray);
          break;
        case jtxWorkflowAlignment.jtxWorkflowAlignCenterVertical:
          LayoutTools.AlignStepsCenterVertical(selectedNodesArray);
          break;
        case jtxWorkflowAlignment.jtxWorkflowAlignCenterHorizontal:
          LayoutTools.AlignStepsCenterHorizontal(selectedNodesArray);
          break;
      }
      m_bWorkflowModified = true;
      tsWorkflow.invalidate(true);
    }

    /// <summary>
    /// Swapping red and blue and zeroing alpha turns a .NET colour into the diagram's integer form.
    /// For example, pure red (255,0,0) becomes FromArgb(0,0,0,255), whose ToArgb is 255. Fill
    /// reaches only nodes, while line and text colour also reach edges and edge labels.
    /// </summary>
    internal void SetFillColorOfSelectedNodes(Color newColor)
    {
      //NOTE: TomSawyer does not use the alpha channel of a color, so you must replace it with zero
      Color tsColor = Color.FromArgb(0, newColor.B, newColor.G, newColor.R);

      //Get the selected nodes
      var selectedNodesArray = tsWorkflow.selectedGraph.selectedNodeList();
      LayoutTools.SetFillColorOfSelectedNodes(selectedNodesArray, tsColor.ToArgb(), m_elementColors);

      m_bWorkflowModified = true;
      tsWorkflow.invalidate(true);
    }

    internal void SetLineColorOfSelectedElements(Color newColor)
    {
      //NOTE: TomSawyer does not use the alpha channel of a color, so you must replace it with zero
      Color tsColor = Color.FromArgb(0, newColor.B, newColor.G, newColor.R);

      //Get the selected nodes and edges
      var selectedNodesArray = tsWorkflow.selectedGraph.selectedNodeList();
      var selectedEdgesArray = tsWorkflow.selectedGraph.selectedEdgeList(false);
      LayoutTools.SetLineColorOfSelectedElements(selectedNodesArray, selectedEdgesArray, tsColor.ToArgb(), m_elementColors);

      m_bWorkflowModified = true;
      tsWorkflow.invalidate(true);
    }

    internal void SetTextColorOfSelectedElements(Color newColor)
    {
      //NOTE: TomSawyer does not use the alpha channel of a color, so you must replace it with zero
      Color tsColor = Color.FromArgb(0, newColor.B, newColor.G, newColor.R);

      //Get the selected nodes and edge labels
      var selectedNodesArray = tsWorkflow.selectedGraph.selectedNodeList();
      var selectedEdgeLabelsArray = tsWorkflow.selectedGraph.selectedEdgeLabelList(false);
      LayoutTools.SetTextColorOfSelectedElements(selectedNodesArray, selectedEdgeLabelsArray, tsColor.ToArgb(), m_elementColors);
      m_bWorkflowModified = true;
      tsWorkflow.invalidate(true);
    }

    /// <summary>
    /// Reverses the setter's conversion. A stored 255 reads back as A 0 and B 255, and swapping the
    /// channels again gives red (255,0,0). Read values always have alpha 255, whatever was set.
    /// </summary>
    internal Color FillColor
    {
      get
      {
        //NOTE: TomSawyer does not use the alpha channel of a color
        Color c = Color.FromArgb(m_iFillColor);
        return Color.FromArgb(c.B, c.G, c.R);
      }
      set
      {
        //NOTE: TomSawyer does not use the alpha channel of a color
        Color tsColor = Color.FromArgb(0, value.B, value.G, value.R);
        m_iFillColor = tsColor.ToArgb();
      }
    }

    /// <summary>
    /// Same stored form and conversion as FillColor, kept in m_iLineColor.
    /// </summary>
    internal Color LineColor
    {
      get
      {
        //NOTE: TomSawyer does not use the alpha channel of a color
        Color c = Color.FromArgb(m_iLineColor);
        return Color.FromArgb(c.B, c.G, c.R);
      }
      set
      {
        //NOTE: TomSawyer does not use the alpha channel of a color
        Color tsColor = Color.FromArgb(0, value.B, value.G, value.R);
        m_iLineColor = tsColor.ToArgb();
      }
    }

    /// <summary>
    /// Same stored form and conversion as FillColor, kept in m_iTextColor.
    /// </summary>
    internal Color TextColor
    {
      get
      {
        //NOTE: TomSawyer does not use the alpha channel of a color
        Color c = Color.FromArgb(m_iTextColor);
        return Color.FromArgb(c.B, c.G, c.R);
      }
      set
      {
        //NOTE: TomSawyer does not use the alpha channel of a color
        Color tsColor = Color.FromArgb(0, value.B, value.G, value.R);
        m_iTextColor = tsColor.ToArgb();
      }
    }

    /// <summary>
    /// -1 selects the default: GetTSColor(-1, 255) returns 255, while any other value, including 0,
    /// is returned unchanged.
    /// </summary>
    private int GetTSColor(int iNewColor, int iDefaultColor)
    {
      if (iNewColor == -1)
      {
        return iDefaultColor;
      }

      return iNewColor;
    }

    #endregion
    #region Toolbar events

    /// <summary>
    /// Runs every 500 ms and sets each tool's enabled state from its command, so every command's
    /// Enabled getter is evaluated twice a second.
    /// </summary>
    private void timerToolRefresh_Tick(object sender, System.EventArgs e)
    {
      if (m_toolMap == null)
        return;

        // Any failure outside a single getter ends this pass silently; the next tick starts again
        // from the first toolbar.
        try
        {
          //Go through all the toolbars
          for (int toolbarIndex = 0; toolbarIndex < this.m_toolbarManager.Toolbars.Count; toolbarIndex++)
          {
            UltraToolbar toolbar = this.m_toolbarManager.Toolbars[toolbarIndex];

            //Go through all the tools in the toolbar
            for (int toolIndex = 0; toolIndex < toolbar.Tools.Count; toolIndex++)
            {
              ToolBase tool = toolbar.Tools[toolIndex];
              // Tools whose key is not a command name, and items that are not buttons, keep
              // whatever enabled state they already had.
              if (m_toolMap.ContainsKey(tool.Key))
              {
                IJTXToolbarItem pItem = m_toolMap[tool.Key];
                if (pItem is IJTXToolbarButton)
                {
                  bool enabled = false;
                  // A getter that throws leaves its tool disabled, and the loop continues with the
                  // remaining tools.
                  try
                  {
                    enabled = ((IJTXToolbarButton)pItem).Enabled;
                  }
                  catch { }

                  tool.SharedProps.Enabled = enabled;
                }
              }
            }
          }
        }
        catch (System.Exception)
        {
        }
   }

    private void m_toolbarManager_PropertyChanged(object sender, Infragistics.Win.PropertyChangedEventArgs e)
    {
      // Reacts only to a colour being chosen in a popup colour picker; every other toolbar
      // property change is ignored.
      if (e.ChangeInfo.Trigger != null &&
        e.ChangeInfo.Trigger.Trigger != null &&
        e.ChangeInfo.Trigger.Trigger.Source is PopupColorPickerTool &&
        e.ChangeInfo.Trigger.Trigger.PropId.ToString() == PropertyIds.SelectedColor.ToString())
      {
        PopupColorPickerTool tool = (PopupColorPickerTool)e.ChangeInfo.Trigger.Trigger.Source;
        if (m_toolMap.ContainsKey(tool.Key))
        {
          IJTXToolbarItem pToolItem = m_toolMap[tool.Key];
          if (pToolItem is IJTXWorkflowColorPicker)
          {
            ((IJTXWorkflowColorPicker)pToolItem).OnColorPick(tool.SelectedColor);
            // The command's Icon is read again after the pick, so the tool shows whatever image
            // the command now reports.
            tool.SharedProps.AppearancesSmall.Appearance.Image = pToolItem.Icon;
          }
        }
      }
    }

    #endregion
    #region Interface Members

    /// <summary>
    /// The diagram stays hidden after attaching. subpanelWorkflow_VisibleChanged shows it only when
    /// the panel becomes visible with a job loaded.
    /// </summary>
    public void Attach(IJTXApplication ipApplication)
    {
      m_pApplication = ipApplication;
      SetDatabase(m_pApplication.CurrentDatabase);
      tsWorkflow.Visible = false;
    }

    public IJTXApplication Application
    {
      get
      {
        return m_pApplication;
      }
    }

    public bool IsVisible
    {
      get
      {
        // Always true, regardless of the control's Visible property.
        return true;
      }
    }



    #endregion
    #region Graph and control events

    private void tsWorkflow_leftMouseUpOnObject(object sender, JTX.AxTomSawyer._DTSGraphEditorEvents_leftMouseUpOnObjectEvent e)
    {
      try
      {
        // Only edges, nodes and edge labels are selected; a click on anything else just redraws.
        if (e.graphObject.isEdge() || e.graphObject.isNode() || e.graphObject.isEdgeLabel())
        {
          //EdgeLabels are not selectable from the gui, so select both the edge and edgelabel
          if (e.graphObject.isEdgeLabel())
          {
            tsWorkflow.graphManager.selectObject(e.graphObject, true);
            var pTSEdgeLabel = (TSEdgeLabel)e.graphObject;
            tsWorkflow.graphManager.selectObject(pTSEdgeLabel.ownerEdge, true);
          }
          else
            tsWorkflow.graphManager.selectObject(e.graphObject, true);

          // With the identify tool active, the click also calls ShowProperties for the selection.
          if (m_eCurrentWorkflowTool == jtxWorkflowTool.jtxWorkflowToolIdentify)
          {
            ShowProperties();
          }

        }
        tsWorkflow.invalidate(true);
      }
      catch (System.Exception error)
      {
        // Errors are shown in a message box instead of escaping the event handler.
        System.Windows.Forms.MessageBox.Show(error.Message);
      }
    }

    /// <summary>
    /// Recomputes the four flags returned by the Can…CurrentStep properties; with no job loaded
    /// they keep their previous values.
    /// </summary>
    private void tsWorkflow_postSelect(object sender, ESRI.ArcGIS.JTX.AxTomSawyer._DTSGraphEditorEvents_postSelectEvent e)
    {
      if (m_jobCache.IsJobCached) //No need to execute these if there is no job.
      {
        m_bCanExecuteCurrent = CanExecuteCurrent(m_jobCache.CachedJob);
        m_bCanAutoRunCurrent = CanAutoRunCurrent(m_jobCache.CachedJob);
        m_bCanCheckCurrent = CanCheckCurrent(m_jobCache.CachedJob);
        m_bCanStartCurrent = CanStartCurrent(m_jobCache.CachedJob);
      }
    }

    private void subpanelWorkflow_VisibleChanged(object sender, EventArgs e)
    {
      if (!Visible)
        return;

      // While disposing, or with an empty cache, the diagram stays hidden. Otherwise it is shown
      // and the job is refreshed each time the panel becomes visible.
      if (!Disposing && m_jobCache != null && m_jobCache.IsJobCached)
      {
        tsWorkflow.Visible = true;
        RefreshJob();
      }
    }

    private void ByteArrayToFile(string sFilepath, byte[] bytes)
    {
      // FileMode.Create replaces any existing file of the same name.
      var fileStream = new FileStream(sFilepath, FileMode.Create);
      fileStream.Write(bytes, 0, bytes.Length);
      fileStream.Close();
    }



    #endregion
    #region IJTXWorkflowExecutionCaller Members
    /// <summary>
    /// Asks for a list of next steps after currStepID in the JTXJob
    /// </summary>
    /// <param name="pJob"></param>
    /// <param name="currStepID"></param>
    /// <param name="bUseDefaultValuesOnly">Use this to limit querying the user</param>
    /// <returns></returns>
    public int AskNextSteps(IJTXJob pJob, int currStepID, bool bUseDefaultValuesOnly)
    {
      // The job serves as its own workflow configuration. The step's CanSpawnConcurrency is passed
      // on to ChooseNextSteps with the user-query limit.
      IJTXWorkflowConfiguration pConfig = (IJTXWorkflowConfiguration)pJob;
      IJTXStep pStep = pConfig.GetStep(currStepID);

      return ChooseNextSteps(pJob, currStepID, pStep.CanSpawnConcurrency, bUseDefaultValuesOnly);
    }

    /// <summary>
    /// After the status message, this raises the job-updated event, not a separate closed event, so
    /// listeners refresh as after any update.
    /// </summary>
    public void JobClosed(int lJobID)
    {
      if (m_pApplication != null)
      {
        m_pApplication.StatusMessage = Resources.JobClosed;
      }

      if (m_onJobUpdated != null)
      {
        m_onJobUpdated(this, new JobUpdatedEventArgs());
      }
    }

    /// <summary>
    /// Handles cache updates
    /// </summary>
    /// <param name="lJobID"></param>
    public void JobInvalidated(int lJobID)
    {
      // Unlike JobUpdated, this event carries the job ID.
      if (m_onJobInvalidated != null)
      {
        m_onJobInvalidated(this, new JobInvalidatedEventArgs(lJobID));
      }
    }

    public void JobUpdated(int lJobID)
    {
      if (m_onJobUpdated != null)
      {
        m_onJobUpdated(this, new JobUpdatedEventArgs());
      }
    }

    public void JobWorkflowCompleted(IJTXJob pJob)
    {
      if (m_pApplication != null)
      {
        m_pApplication.StatusMessage = Resources.WorkflowCompleted;
      }
    }

    public void JobWorkflowUpdated(IJTXJob pJob)
    {
      // A visible panel redraws and pans to the current steps at once. A hidden one zeroes
      // m_iInitializedJob and only refreshes the toolbar's current-step state for the cached job.
      if (this.Visible)
      {
        MarkCurrentSteps(pJob, true, false);
        PanToCurrentSteps(false);
        tsWorkflow.invalidate(true);
      }
      else
      {
        m_iInitializedJob = 0;
        UpdateCurrentStepsForToolbar(m_jobCache.CachedJob);
      }

      if (m_onJobUpdated != null)
      {
        m_onJobUpdated(this, new JobUpdatedEventArgs());
      }
    }

    /// <summary>
    /// Pairs with StepExecutionStarting: the same step-type test decides whether Resume matches the
    /// earlier Suspend, and the wait cursor set there is reset here.
    /// </summary>
    public void StepExecutionComplete(IJTXJob pJob, int lStepID, IJTXExecuteInfo ipExecInfo)
    {
      IJTXWorkflowConfiguration pConfig = (IJTXWorkflowConfiguration)pJob;
      IJTXConfiguration configCache = m_pDatabase.ConfigurationManager;
      IJTXStep pStep = pConfig.GetStep(lStepID);
      IJTXStepType pStepType = configCache.GetStepTypeByID(pStep.StepTypeID);
      if (pStepType.Visible && pStepType.ExecutionType != jtxExecutionType.jtxExecuteModeNone)
      {
        m_pApplication.Resume();
      }

      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
      if (ipExecInfo.ThrewError == true)
      {
        System.Windows.Forms.MessageBox.Show(Resources.StepExecError + " " +
          ipExecInfo.ErrorDescription, Resources.Error,
          System.Windows.Forms.MessageBoxButtons.OK,
          System.Windows.Forms.MessageBoxIcon.Exclamation);
      }
      else
      {
        //Now check for any files we need to open.
        IJTXExecuteInfo2 ipExecInfo2 = (IJTXExecuteInfo2)ipExecInfo;
        Byte[] bytes = ipExecInfo2.FileResult;
        if (bytes != null && bytes.Length > 0)
        {
          //need to get the temp directory and write the bytes to a temp file
          string sBaseDir = System.IO.Path.GetFullPath(System.Windows.Forms.Application.LocalUserAppDataPath)
            .TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
          // Only the file-name part of the reported name is kept and joined to the user's local
          // application data folder. For example, sub\report.pdf becomes report.pdf inside that
          // folder. A missing or empty name writes nothing.
          string sFileName = System.IO.Path.GetFileName(ipExecInfo2.FileName ?? string.Empty);
          string sTempFile = System.IO.Path.GetFullPath(System.IO.Path.Combine(sBaseDir, sFileName));
          // The full path must still start with the folder and be longer than it, so the file is
          // written directly inside that folder before it is opened.
          if (sFileName.Length > 0 && sTempFile.StartsWith(sBaseDir, StringComparison.OrdinalIgnoreCase) && sTempFile.Length > sBaseDir.Length)
          {
            ByteArrayToFile(sTempFile, bytes);
            //Need to invoke the file or directory using the standard Windows shell!
            System.Diagnostics.Process.Start(sTempFile); // open the file;
          }
        }
      }
      if (m_pApplication != null)
      {
        m_pApplication.StatusMessage = Resources.StepExecutionComplete;
      }
    }

    /// <summary>
    /// Suspends the application only for visible step types whose execution type is not none, and
    /// logs the start with the step type and job names.
    /// </summary>
    public void StepExecutionStarting(IJTXJob pJob, int lStepID)
    {
      IJTXWorkflowConfiguration pConfig = (IJTXWorkflowConfiguration)pJob;
      IJTXConfiguration configCache = m_pDatabase.ConfigurationManager;
      IJTXStep pStep = pConfig.GetStep(lStepID);
      IJTXStepType pStepType = configCache.GetStepTypeByID(pStep.StepTypeID);

      if (m_pApplication != null)
      {
        m_pApplication.StatusMessage = Resources.StepExecutionStart;
      }
      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
      if (pStepType.Visible && pStepType.ExecutionType != jtxExecutionType.jtxExecuteModeNone)
      {
        m_pApplication.Suspend();
      }

      m_pDatabase.LogMessage((int)jtxLogFacility.jtxLogFacilityApp, (int)jtxLogLevel.jtxLogLevelMessage, "STEP " + pStepType.Name + " in Job " + pJob.Name + " STARTED!!!");
    }

    public void ReloadWorkflow(IJTXJob ipJob)
    {
      if (ipJob != null)
      {
        try
        {
          // The flag holds only while the job loads and is cleared in finally even if loading
          // throws; a null job changes nothing.
          m_bForceWorkflowRefresh = true;
          m_jobCache.CachedJob = ipJob;
          m_jobCache.LoadCachedJob(); //Simple load will auto refresh all pieces...
        }
        finally {
          m_bForceWorkflowRefresh = false;
        }
      }
    }



    #endregion

    #region IJTXJobPanel

    /// <summary>
    /// Returns the control's Name, which InitializeComponent sets to subpanelWorkflow.
    /// </summary>
    string IJTXJobPanel.Name
    {
      get { return Name; }
    }

    #endregion

    #region Enums

    /// <summary>
    /// Values are explicit and start at 1, so none equals the default 0.
    /// </summary>
    public enum jtxWorkflowEventType
    {
      jtxWorkflowEventWorkflowUpdated = 1,
      jtxWorkflowEventWorkflowCompleted = 2,
      jtxWorkflowEventStepExecutionStarted = 3,
      jtxWorkflowEventStepExecutionStopped = 4,
      jtxWorkflowEventStepCommandClicked = 5,
      jtxWorkflowEventJobUpdated = 6,
    }


    /// <summary>
    /// The members are not numbered, so jtxWorkflowToolZoomIn is 0. jtxWorkflowToolDefault is the
    /// value the zoom-in tool restores when it is deactivated.
    /// </summary>
    public enum jtxWorkflowTool
    {
      jtxWorkflowToolZoomIn,
      jtxWorkflowToolZoomContinuous,
      jtxWorkflowToolPan,
      jtxWorkflowToolSelect,
      jtxWorkflowToolAddEdge,
      jtxWorkflowToolText,
      jtxWorkflowToolIdentify,
      jtxWorkflowToolDefault,
    }


    public enum jtxWorkflowAlignment
    {
      jtxWorkflowAlignLeft,
      jtxWorkflowAlignRight,
      jtxWorkflowAlignTop,
      jtxWorkflowAlignBottom,
      jtxWorkflowAlignCenterHorizontal,
      jtxWorkflowAlignCenterVertical,
    }

    #endregion

  }
}
