/*
 * Toolbar command that asks the workflow panel to validate the workflow it currently shows, with
 * its caption and icon taken from resources.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.JTXUI;
using ESRI.ArcGIS.JTX;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
    [Guid("ce1e77f6-d4d5-4b0c-8d8f-1536729709ac")]
	[ProgId("JTXWorkflowPanel.ValidateCommand")]
    internal class ValidateCommand : BaseWorkflowCommand
    {
        public ValidateCommand()
        {
            m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.ValidateCommand";
            m_strCaption = ESRI.ArcGIS.JTXUI.Properties.Resources.ValidWorkflow;
            m_strToolTip = ESRI.ArcGIS.JTXUI.Properties.Resources.ValidWorkflow;
            SetIcon(ESRI.ArcGIS.JTXUI.Properties.Resources.WorkflowValidateBitmap);
        }

        public override void OnClick()
        {
            m_pWorkflowPanel.ValidateWorkflow();
        }

        public override bool Enabled
        {
            get
            {                
                // Enabled when a job type or a workflow is loaded. It is also enabled for a job
                // whose workflow the user can update and manage, provided the execution exists and
                // is not yet ready to work. Unlike commit, validation stays available while a job
                // type or workflow is loaded.
                return m_pWorkflowPanel.CurrentJobType != null || m_pWorkflowPanel.CurrentWorkflow != null || (m_pWorkflowPanel.CurrentJob != null && m_pWorkflowPanel.CanUpdate && m_pWorkflowPanel.CanManageWorkflow && m_pWorkflowPanel.CurrentWorkflowExecution != null && !m_pWorkflowPanel.CurrentWorkflowExecution.readyToWork);
            }
        }
    }
}
