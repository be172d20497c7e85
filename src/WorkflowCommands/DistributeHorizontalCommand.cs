/*
 * Command that hands the horizontal distribution of the selected steps to the workflow panel. It
 * is enabled while the panel is editable, two or more steps are selected, and any loaded workflow
 * execution is not ready to work.
 */
using ESRI.ArcGIS.JTXUI.Properties;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
  internal class DistributeHorizontalCommand : BaseWorkflowCommand
  {
    public DistributeHorizontalCommand()
    {
      m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.DistributeHorizontalCommand";
      m_strCaption = Resources.CaptionDistributeHorizontal;
      m_strToolTip = Resources.CaptionDistributeHorizontal;
      SetIcon(Resources.DistributeHorizontalBitmap);
    }

    public override void OnClick()
    {
      m_pWorkflowPanel.DistributeSelectedStepsHorizontally();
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
