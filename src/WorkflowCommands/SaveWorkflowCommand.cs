/*
 * Toolbar button that saves the diagram's layout and workflow model through the panel it is
 * attached to. It is enabled while a job type or workflow definition is being edited. For a job,
 * the user must be able to update and manage it, and its execution must not be ready to work.
 */
using ESRI.ArcGIS.JTXUI.Properties;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
  internal class SaveWorkflowCommand : BaseWorkflowCommand
  {
    public SaveWorkflowCommand()
    {
      m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.SaveWorkflowCommand";
      m_strCaption = Resources.CaptionSaveWorkflow;
      m_strToolTip = Resources.CaptionSaveWorkflow;
      SetIcon(Resources.SaveWorkflowBitmap);
    }

    public override void OnClick()
    {
      m_pWorkflowPanel.SaveLayoutAndModel();
    }

    public override bool Enabled
    {
      get
      {
        // Same rule as validation: definition editing, or a manageable job whose execution is
        // not readyToWork.
        return m_pWorkflowPanel.CurrentJobType != null || m_pWorkflowPanel.CurrentWorkflow != null ||
          (m_pWorkflowPanel.CurrentJob != null && m_pWorkflowPanel.CanUpdate && m_pWorkflowPanel.CanManageWorkflow &&
          m_pWorkflowPanel.CurrentWorkflowExecution != null && !m_pWorkflowPanel.CurrentWorkflowExecution.readyToWork);
      }
    }
  }
}
