/*
 * Toolbar command that prints the workflow graph shown in the panel, with its caption and icon
 * taken from resources.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.JTXUI;
using ESRI.ArcGIS.JTX;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
    [Guid("318e4006-b725-4d5b-a631-b5fef4e877dd")]
	[ProgId("JTXWorkflowPanel.PrintTool")]
    internal class PrintCommand : BaseWorkflowCommand
    {
        public PrintCommand()
        {
            m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.PrintTool";
            m_strCaption = ESRI.ArcGIS.JTXUI.Properties.Resources.CaptionPrint;
            m_strToolTip = ESRI.ArcGIS.JTXUI.Properties.Resources.CaptionPrint;
            SetIcon(ESRI.ArcGIS.JTXUI.Properties.Resources.GenericPrint16);
        }

        public override void OnClick()
        {
            // Print setup runs before every print, so each click goes through setup before the
            // graph is printed.
            m_pWorkflowPanel.PrintSetupGraph();
            m_pWorkflowPanel.PrintGraph();
        }
    }
}
