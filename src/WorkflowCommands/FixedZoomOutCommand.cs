/*
 * Toolbar command that zooms the workflow diagram out by a fixed step on each click. It reads the
 * control's current zoom level and sets it to 80 percent of that value.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.JTXUI;
using ESRI.ArcGIS.JTX;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
    [Guid("72e0f29d-1fc7-4c8a-99ee-eb8e6db6a842")]
	[ProgId("JTXWorkflowPanel.FixedZoomOutCommand")]
    internal class FixedZoomOutCommand : BaseWorkflowCommand
    {
        public FixedZoomOutCommand()
        {
            m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.FixedZoomOutCommand";
            m_strCaption = ESRI.ArcGIS.JTXUI.Properties.Resources.CaptionFixedZoomOut;
            m_strToolTip = ESRI.ArcGIS.JTXUI.Properties.Resources.CaptionFixedZoomOut;
            SetIcon(ESRI.ArcGIS.JTXUI.Properties.Resources.FixedZoomOut16);
        }

        public override void OnClick()
        {
            double dCurrentZoomLevel = m_pWorkflowPanel.WorkflowControl.zoomLevel();
            // Each click multiplies the level by 0.8, so 1.0 becomes 0.8 and then 0.64. Repeated
            // clicks shrink the level toward zero and it never turns negative.
            dCurrentZoomLevel = dCurrentZoomLevel * 0.8;
            m_pWorkflowPanel.WorkflowControl.zoom(dCurrentZoomLevel);
        }
    }
}
