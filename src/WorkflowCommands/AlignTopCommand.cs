/*
 * Defines toolbar commands for the workflow panel: three that align the selected steps to the top,
 * right or left, one that checks the current step, and one that assigns the selected step. Each
 * constructor sets the name, caption, tooltip and icon. Enabled decides availability from the
 * panel's state, and OnClick hands the action to m_pWorkflowPanel. The three align commands share
 * one enabling rule, and AssignCommand reads privileges once at construction.
 */
using System;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.Utilities;
using ESRI.ArcGIS.JTXUI.Properties;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
  internal class AlignTopCommand : BaseWorkflowCommand
  {
    public AlignTopCommand()
    {
      m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.AlignTopCommand";
      m_strCaption = Resources.CaptionAlignTop;
      m_strToolTip = Resources.CaptionAlignTop;
			SetIcon(Resources.AlignTopBitmap);
    }

    /// <summary>
    /// Needs update rights and at least two selected steps; if a workflow execution exists it must
    /// not be readyToWork. Example: two steps selected with no execution enables the command, while
    /// one selected step does not.
    /// </summary>
    public override bool Enabled
    {
      get
      {
        return m_pWorkflowPanel.CanUpdate && 
          m_pWorkflowPanel.SelectedNodeCount > 1 &&
          (m_pWorkflowPanel.CurrentWorkflowExecution == null || !m_pWorkflowPanel.CurrentWorkflowExecution.readyToWork);
      }
    }

    public override void OnClick()
    {
      m_pWorkflowPanel.AlignSelectedSteps(subpanelWorkflow.jtxWorkflowAlignment.jtxWorkflowAlignTop);
    }
  }

  internal class CheckCommand : BaseWorkflowCommand
  {
    public CheckCommand()
    {
      m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.CheckCommand";
      m_strCaption = Resources.CaptionCheckCurrentStep;
      m_strToolTip = Resources.CaptionCheckCurrentStep;
      SetIcon(Resources.MarkAsComplete16);
    }

    public override bool Enabled
    {
      get
      {
          // Both the panel's update right and its own check-step test must hold.
          return m_pWorkflowPanel.CanUpdate && m_pWorkflowPanel.CanCheckCurrentStep;
      }
    }

    public override void OnClick()
    {
      m_pWorkflowPanel.CheckCurrentStep();
    }
  }

  internal class AlignRightCommand : BaseWorkflowCommand
  {
    public AlignRightCommand()
    {
      m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.AlignRightCommand";
      m_strCaption = Resources.CaptionAlignRight;
      m_strToolTip = Resources.CaptionAlignRight;
			SetIcon(Resources.AlignRightBitmap);
    }

    /// <summary>
    /// Same enabling rule as AlignTopCommand.
    /// </summary>
    public override bool Enabled
    {
      get
      {
        return m_pWorkflowPanel.CanUpdate && 
          m_pWorkflowPanel.SelectedNodeCount > 1 &&
          (m_pWorkflowPanel.CurrentWorkflowExecution == null || !m_pWorkflowPanel.CurrentWorkflowExecution.readyToWork);
      }
    }

    public override void OnClick()
    {
      m_pWorkflowPanel.AlignSelectedSteps(subpanelWorkflow.jtxWorkflowAlignment.jtxWorkflowAlignRight);
    }
  }

  internal class AlignLeftCommand : BaseWorkflowCommand
  {
    public AlignLeftCommand()
    {
      m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.AlignLeftCommand";
      m_strCaption = Resources.CaptionAlignLeft;
      m_strToolTip = Resources.CaptionAlignLeft;
			SetIcon(Resources.AlignLeftBitmap);
    }

    /// <summary>
    /// Same enabling rule as AlignTopCommand.
    /// </summary>
    public override bool Enabled
    {
      get
      {
        return m_pWorkflowPanel.CanUpdate && 
          m_pWorkflowPanel.SelectedNodeCount > 1 &&
          (m_pWorkflowPanel.CurrentWorkflowExecution == null || !m_pWorkflowPanel.CurrentWorkflowExecution.readyToWork);
      }
    }

    public override void OnClick()
    {
      m_pWorkflowPanel.AlignSelectedSteps(subpanelWorkflow.jtxWorkflowAlignment.jtxWorkflowAlignLeft);
    }
  }

  internal class AssignCommand : BaseWorkflowCommand
  {
    /// <summary>
    /// Computed once in the constructor, so privilege changes made after construction are not seen.
    /// </summary>
    private bool m_bCanAssign;

    public AssignCommand()
    {
      m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.AssignCommand";
      m_strCaption = Resources.CaptionAssignStep;
      m_strToolTip = Resources.CaptionAssignStep;
      SetIcon(Resources.ChangeAssignment16);
      // Any one of the three step-assignment privileges is enough.
      m_bCanAssign = ConfigurationCache.GetPrivileges().Contains(Constants.PRIV_INDIVIDUAL_STEP_ASSIGN ) || ConfigurationCache.GetPrivileges().Contains(Constants.PRIV_GROUP_STEP_ASSIGN) || ConfigurationCache.GetPrivileges().Contains(Constants.PRIV_ASSIGN_ANY_STEP);
    }

    public override bool Enabled
    {
      get
      {
          // With a current job type or workflow, the command is enabled regardless of privilege,
          // selection or job stage.
          if (m_pWorkflowPanel.CurrentJobType != null || m_pWorkflowPanel.CurrentWorkflow != null)
            return true;

          // Otherwise it needs a privilege, a current job that is not completed, and exactly one
          // selected step; a completed job disables it even with one step selected.
          if (m_bCanAssign)
          {
              if (m_pWorkflowPanel.CurrentJob != null)
              {
                  if (m_pWorkflowPanel.CurrentJob.Stage == jtxJobStage.jtxJobCompleted)
                      return false;
                  else if (m_pWorkflowPanel.SelectedNodeCount == 1)
                      return true;
              }
          }
          return false;
      }
    }

    public override void OnClick()
    {
      m_pWorkflowPanel.AssignSelectedStepToUser();
    }
  }
}
