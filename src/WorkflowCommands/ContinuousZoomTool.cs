/*
 * Tool that puts the workflow panel into continuous zoom while it is active and restores the
 * default tool when deactivated. The panel holds a single current tool, so activating another tool
 * replaces this mode.
 */
using ESRI.ArcGIS.JTXUI.Properties;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
  internal class ContinuousZoomTool : BaseWorkflowTool
  {
    public ContinuousZoomTool()
    {
      m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.ContinuousZoomTool";
      m_strCaption = Resources.CaptionContinuousZoom;
      m_strToolTip = Resources.CaptionContinuousZoom;
      SetIcon(Resources.ContinuousZoom16);
    }

    public override void Activate()
    {
      // Dragging the mouse in the diagram zooms in or out continuously.
      m_pWorkflowPanel.CurrentWorkflowControlTool = subpanelWorkflow.jtxWorkflowTool.jtxWorkflowToolZoomContinuous;
    }

    public override void Deactivate()
    {
      base.Deactivate();
      m_pWorkflowPanel.CurrentWorkflowControlTool = subpanelWorkflow.jtxWorkflowTool.jtxWorkflowToolDefault;
    }
  }
}
