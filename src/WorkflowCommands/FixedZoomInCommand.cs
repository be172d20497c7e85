/*
 * A toolbar command that zooms the workflow display in by a fixed step. It reads the control's
 * current zoom level and applies 1.25 times that value.
 */
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTXUI;
using ESRI.ArcGIS.JTXUI.WorkflowCommands;
using ESRI.ArcGIS.JTXUI.Properties;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
  /// <summary>
  /// Summary description for FixedZoomInCommand.
  /// </summary>
  internal class FixedZoomInCommand : BaseWorkflowCommand
  {
    public FixedZoomInCommand()
    {
      m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.FixedZoomInCommand";
      m_strCaption = Resources.CaptionFixedZoomIn;
      m_strToolTip = Resources.CaptionFixedZoomIn;
      SetIcon(Resources.FixedZoomIn16);
    }

    public override void OnClick()
    {
      double zoomLevel = m_pWorkflowPanel.WorkflowControl.zoomLevel();
      // The step multiplies, so repeated clicks compound: starting from 1.0, three clicks give
      // 1.25, 1.5625, then about 1.953.
      zoomLevel = (zoomLevel * 1.25);
      m_pWorkflowPanel.WorkflowControl.zoom(zoomLevel);
    }
  }
}
