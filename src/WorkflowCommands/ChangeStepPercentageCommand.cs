/*
 * Defines a workflow command that, when clicked, asks the workflow panel to change the selected
 * step's percent complete. It is enabled only while the panel has a current job that is not in the
 * closed stage.
 */
using ESRI.ArcGIS.JTXUI.Properties;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.TomSawyer;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
    internal class ChangeStepPercentageCommand : BaseWorkflowCommand
    {

        public ChangeStepPercentageCommand()
            : base()
        {
            m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.ChangeStepPercentage";
            m_strCaption = Resources.CaptionChangeStepPercentage;
            m_strToolTip = Resources.CaptionChangeStepPercentage;
            SetIcon(Resources.PercentComplete16);
        }

        public override void OnClick()
        {
            m_pWorkflowPanel.ChangeSelectedStepPercentComplete();
        }

        public override bool Enabled
        {
            get
            {
                return m_pWorkflowPanel.CurrentJob != null && m_pWorkflowPanel.CurrentJob.Stage != jtxJobStage.jtxJobStageClosed;
            }
        }

    
    }

}
