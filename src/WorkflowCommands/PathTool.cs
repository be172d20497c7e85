/*
 * A workflow-panel tool that, while active, puts the panel's workflow control into its add-edge
 * mode and puts it back to the default mode when deactivated, so the panel's own mouse handling
 * does the editing.
 */
using ESRI.ArcGIS.JTXUI.Properties;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
    internal class PathTool : BaseWorkflowTool
    {
        public PathTool()
        {
            m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.PathTool";
            m_strCaption = Resources.CaptionDrawPath;
            m_strToolTip = Resources.CaptionDrawPath;
            SetIcon(Resources.WorkflowPathBitmap);
        }

        public override bool Enabled
        {
            get
            {
                // A loaded job type or workflow alone enables the tool, with no permission checks;
                // for a job, it also needs update and manage rights and an execution that is not
                // yet readyToWork.
                return (m_pWorkflowPanel.CurrentJobType != null ||
                m_pWorkflowPanel.CurrentWorkflow != null ||
                ((m_pWorkflowPanel.CurrentJob != null) && m_pWorkflowPanel.CanUpdate && m_pWorkflowPanel.CanManageWorkflow &&
                (m_pWorkflowPanel.CurrentWorkflowExecution != null) &&
                (!m_pWorkflowPanel.CurrentWorkflowExecution.readyToWork)));
            }
        }

        public override void Activate()
        {
            m_pWorkflowPanel.CurrentWorkflowControlTool = subpanelWorkflow.jtxWorkflowTool.jtxWorkflowToolAddEdge;
        }

        public override void Deactivate()
        {
            // The base deactivation runs first, then the default tool is restored so add-edge mode
            // does not outlive the tool.
            base.Deactivate();
            m_pWorkflowPanel.CurrentWorkflowControlTool = subpanelWorkflow.jtxWorkflowTool.jtxWorkflowToolDefault;
        }
    }
}
