/*
 * Command that hands the vertical distribution of the selected steps to the workflow panel. It is
 * enabled while the panel is editable, two or more steps are selected, and any loaded workflow
 * execution is not ready to work.
 */
using ESRI.ArcGIS.JTXUI.Properties;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
  internal class DistributeVerticalCommand : BaseWorkflowCommand
  {
    public DistributeVerticalCommand()
    {
      m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.DistributeVerticalCommand";
      m_strCaption = Resources.CaptionDistributeVertical;
      m_strToolTip = Resources.CaptionDistributeVertical;
      SetIcon(Resources.DistributeVerticalBitmap);
    }

    public override void OnClick()
    {
      m_pWorkflowPanel.DistributeSelectedStepsVertically();
    }

    public override bool Enabled
    {
      get
      {
        // Same rule as the alignment commands; spacing needs at least two steps.
        return m_pWorkflowPanel.CanUpdate && m_pWorkflowPanel.SelectedNodeCount > 1 &&
          (m_pWorkflowPanel.CurrentWorkflowExecution == null || m_pWorkflowPanel.CurrentWorkflowExecution.readyToWork == false);
      }
    }
  }
}
