/*
 * Command that asks the workflow panel to align the selected steps on their vertical centres. It
 * is enabled only when the panel can be updated, more than one step is selected, and the panel has
 * no workflow execution or one that is not ready to work.
 */
using ESRI.ArcGIS.JTXUI.Properties;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
  internal class AlignCenterVerticalCommand : BaseWorkflowCommand
  {
    public AlignCenterVerticalCommand()
    {
      m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.AlignCenterVerticalCommand";
      m_strCaption = Resources.CaptionAlignCenterVert;
      m_strToolTip = Resources.CaptionAlignCenterVert;
      SetIcon(Resources.AlignCenterVerticalBitmap);
    }

    public override void OnClick()
    {
      m_pWorkflowPanel.AlignSelectedSteps(subpanelWorkflow.jtxWorkflowAlignment.jtxWorkflowAlignCenterVertical);
    }

    public override bool Enabled
    {
      get
      {
        return m_pWorkflowPanel.CanUpdate && m_pWorkflowPanel.SelectedNodeCount > 1 &&
          (m_pWorkflowPanel.CurrentWorkflowExecution == null || m_pWorkflowPanel.CurrentWorkflowExecution.readyToWork == false);
      }
    }
  }
}
