/*
 * Tool that puts the workflow control into pan mode while it is the active tool. When the tool is
 * deactivated, the control goes back to its default mode.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.JTXUI;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
    [Guid("e9e9c6bd-d103-4ce1-bc74-eefee936a332")]
	[ProgId("JTXWorkflowPanel.PanTool")]
    internal class PanTool : BaseWorkflowTool
    {
        public PanTool()
        {
            m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.PanTool";
            m_strCaption = ESRI.ArcGIS.JTXUI.Properties.Resources.CaptionPan;
            m_strToolTip = ESRI.ArcGIS.JTXUI.Properties.Resources.CaptionPan;
            SetIcon(ESRI.ArcGIS.JTXUI.Properties.Resources.Pan16);
        }

        public override void Activate()
        {
            m_pWorkflowPanel.CurrentWorkflowControlTool = subpanelWorkflow.jtxWorkflowTool.jtxWorkflowToolPan;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // The base Deactivate runs first, and then the default tool is restored. Without that
            // reset the control would stay in pan mode after another tool is chosen.
            m_pWorkflowPanel.CurrentWorkflowControlTool = subpanelWorkflow.jtxWorkflowTool.jtxWorkflowToolDefault; 
        }
    }
}
