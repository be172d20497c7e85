/*
 * Toolbar command that commits the workflow of the job shown in the workflow panel. It is enabled
 * only when the panel shows a job rather than a job type or a workflow. The user must also be able
 * to update and manage workflows, and the job's workflow execution must exist and not yet be ready
 * to work. It is visible only when the panel has an Application.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.JTXUI;
using ESRI.ArcGIS.JTX;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
    [Guid("e4c0f3f9-c91f-4c59-8c65-cf70b1f9c7a5")]
	[ProgId("JTXWorkflowPanel.CommitCommand")]
    internal class CommitCommand : BaseWorkflowCommand
    {
        public CommitCommand()
        {
            m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.CommitCommand";
            m_strCaption = ESRI.ArcGIS.JTXUI.Properties.Resources.CaptionCommitWorkflow;
            m_strToolTip = ESRI.ArcGIS.JTXUI.Properties.Resources.CaptionCommitWorkflow;
            SetIcon(ESRI.ArcGIS.JTXUI.Properties.Resources.WorkflowCommitBitmap);
        }

        public override void OnClick()
        {
            // CurrentJob is not null-checked here; Enabled already requires it to be non-null.
            IJTXJob pJTXJob = m_pWorkflowPanel.CurrentJob;

            // An unassigned job is refused with a warning and nothing is committed.
            if (pJTXJob.AssignedType == jtxAssignmentType.jtxAssignmentTypeUnassigned)
            {
                MessageBox.Show(ESRI.ArcGIS.JTXUI.Properties.Resources.CannotCommit, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            m_pWorkflowPanel.CommitWorkflow();

            m_pWorkflowPanel.CurrentWorkflowControlTool = subpanelWorkflow.jtxWorkflowTool.jtxWorkflowToolSelect; //make sure select tool is current so that the panned tool isn't current
        }

        public override bool Enabled
        {
            get
            {
                // When a job type or a workflow is loaded in place of a job, the command stays
                // disabled.
                if (m_pWorkflowPanel.CurrentJobType != null || m_pWorkflowPanel.CurrentWorkflow != null)
                    return false;

                return m_pWorkflowPanel.CurrentJob != null && m_pWorkflowPanel.CanUpdate && m_pWorkflowPanel.CanManageWorkflow && m_pWorkflowPanel.CurrentWorkflowExecution != null && !m_pWorkflowPanel.CurrentWorkflowExecution.readyToWork;
            }
        }

        public override bool Visible
        {
            get
            {
                return m_pWorkflowPanel.Application != null;
            }
        }
    }
}
