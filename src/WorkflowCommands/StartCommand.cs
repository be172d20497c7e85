/*
 * Toolbar button that marks the job's current step as started, using the panel it is attached to.
 */
using ESRI.ArcGIS.JTXUI.Properties;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
  internal class StartCommand : BaseWorkflowCommand
  {
    public StartCommand()
    {
      m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.StartCommand";
      m_strCaption = Resources.CaptionStartCurrentStep;
      m_strToolTip = Resources.CaptionStartCurrentStep;
      SetIcon(Resources.MarkAsStarted16);
    }

    public override void OnClick()
    {
      m_pWorkflowPanel.MarkCurrentStepAsStarted();
    }

    public override bool Enabled
    {
      get
      {
        // Both values come from the panel; the start flag is recomputed on each diagram selection.
        return m_pWorkflowPanel.CanUpdate && m_pWorkflowPanel.CanStartCurrentStep;
      }
    }
  }
}
