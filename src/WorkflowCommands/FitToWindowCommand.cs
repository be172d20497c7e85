/*
 * Toolbar command that asks the panel's workflow control to fit the whole diagram into its window.
 * It overrides neither Enabled nor Visible, so both come from the base command.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.JTXUI;
using ESRI.ArcGIS.JTX;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
    [Guid("409edcdc-0096-4869-8b58-f7f26f4065fb")]
	[ProgId("JTXWorkflowPanel.FitToWindowCommand")]
    internal class FitToWindowCommand : BaseWorkflowCommand
    {
        public FitToWindowCommand()
        {
            m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.FitToWindowCommand";
            m_strCaption = ESRI.ArcGIS.JTXUI.Properties.Resources.CaptionFitToWindow;
            m_strToolTip = ESRI.ArcGIS.JTXUI.Properties.Resources.CaptionFitToWindow;
            SetIcon(ESRI.ArcGIS.JTXUI.Properties.Resources.ZoomToFullExtentB16);
        }

        public override void OnClick()
        {
            // No job or workflow check is made here, so this relies on WorkflowControl being
            // present.
            m_pWorkflowPanel.WorkflowControl.fitInWindow();
        }
    }
}
