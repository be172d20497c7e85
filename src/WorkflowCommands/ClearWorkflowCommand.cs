/*
 * A toolbar command that asks the workflow panel to clear the workflow it shows. It is enabled
 * when a job type or workflow definition is shown, or when a job's workflow can be updated and
 * managed and its execution is not readyToWork.
 */
using ESRI.ArcGIS.JTXUI.Properties;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
  internal class ClearWorkflowCommand : BaseWorkflowCommand
  {
    public ClearWorkflowCommand()
    {
      // The name is this command's key in the panel's tool map, so another command with the same
      // name would replace it there.
      m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.ClearWorkflowCommand";
      m_strCaption = Resources.CaptionClearWorkflow;
      m_strToolTip = Resources.CaptionClearWorkflow;
      SetIcon(Resources.Clear_Selected_Features);
    }

    public override void OnClick()
    {
      // The panel asks for confirmation before it clears anything.
      m_pWorkflowPanel.ClearWorkflow();
    }

    public override bool Enabled
    {
      get
      {
        // For a job, all four checks must pass: a job the user may update and manage, whose
        // execution is readyToWork, leaves the tool disabled.
        return m_pWorkflowPanel.CurrentJobType != null || m_pWorkflowPanel.CurrentWorkflow != null ||
          (m_pWorkflowPanel.CurrentJob != null && m_pWorkflowPanel.CanUpdate && m_pWorkflowPanel.CanManageWorkflow &&
          m_pWorkflowPanel.CurrentWorkflowExecution != null && !m_pWorkflowPanel.CurrentWorkflowExecution.readyToWork);
      }
    }
  }
}
