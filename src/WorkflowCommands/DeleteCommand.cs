/*
 * A toolbar command that deletes the object selected in the workflow panel. Whether it is enabled
 * depends on what is being edited.
 */
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTXUI;
using ESRI.ArcGIS.JTXUI.Properties;
using ESRI.ArcGIS.JTXUI.WorkflowCommands;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
  /// <summary>
  /// Summary description for DeleteCommand.
  /// </summary>
  internal class DeleteCommand : BaseWorkflowCommand
  {
    public DeleteCommand()
    {
      m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.DeleteCommand";
      m_strCaption = Resources.CaptionDeleteObject;
      m_strToolTip = Resources.CaptionDeleteObject;
      // Set the icon
      SetIcon(Resources.WorkflowDeleteBitmap);
    }

    public override void OnClick()
    {
      m_pWorkflowPanel.DeleteSelectedObject();
    }

    /// <summary>
    /// Editing a job type or a standalone workflow always enables the command. For a job's
    /// workflow, four conditions must all hold: a current job, update rights, workflow-management
    /// rights, and an execution that exists but is not ready to work. Unlike alignment, a missing
    /// execution disables the command.
    /// </summary>
    public override bool Enabled
    {
      get
      {
        //if we are editing a job type with no currentjob or editing a WF
        if ((m_pWorkflowPanel.CurrentJobType != null) || (m_pWorkflowPanel.CurrentWorkflow != null))
          return true;

        //if we are editing a workflow on a job
        return ((m_pWorkflowPanel.CurrentJob != null) &&
          (m_pWorkflowPanel.CanUpdate == true &&
          m_pWorkflowPanel.CanManageWorkflow == true &&
          (m_pWorkflowPanel.CurrentWorkflowExecution != null && m_pWorkflowPanel.CurrentWorkflowExecution.readyToWork == false)));
      }
    }
  }
}
