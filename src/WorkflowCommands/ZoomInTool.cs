/*
 * State tool that switches the diagram into rectangle zoom while it is the active toolbar tool.
 * The panel calls Deactivate when another tool is picked, which runs the base deactivation and
 * then puts the diagram back on its default tool.
 */
using ESRI.ArcGIS.JTXUI.Properties;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
  internal class ZoomInTool : BaseWorkflowTool
  {
    public ZoomInTool()
    {
      m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.ZoomInTool";
      m_strCaption = Resources.CaptionZoomIn;
      m_strToolTip = Resources.CaptionZoomIn;
      SetIcon(Resources.ZoomIn16);
    }

    public override void Activate()
    {
      // Dragging a rectangle in the diagram zooms to it.
      m_pWorkflowPanel.CurrentWorkflowControlTool = subpanelWorkflow.jtxWorkflowTool.jtxWorkflowToolZoomIn;
    }

    public override void Deactivate()
    {
      base.Deactivate();
      m_pWorkflowPanel.CurrentWorkflowControlTool = subpanelWorkflow.jtxWorkflowTool.jtxWorkflowToolDefault;
    }
  }
}
