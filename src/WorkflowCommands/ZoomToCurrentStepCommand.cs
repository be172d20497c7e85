/*
 * Toolbar button that zooms the diagram to the job's current steps; it is enabled whenever the
 * panel holds a job.
 */
using ESRI.ArcGIS.JTXUI.Properties;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
  internal class ZoomToCurrentStepCommand : BaseWorkflowCommand
  {
    public ZoomToCurrentStepCommand()
    {
      m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.ZoomToCurrentStepCommand";
      m_strCaption = Resources.CaptionZoomToCurrentStep;
      m_strToolTip = Resources.CaptionZoomToCurrentStep;
      SetIcon(Resources.Zoomtoworkflow);
    }

    public override void OnClick()
    {
      // More than one step can be current, so the zoom covers all of them.
      m_pWorkflowPanel.ZoomToCurrentSteps();
    }

    public override bool Enabled
    {
      get
      {
        // Only a job has current steps.
        return m_pWorkflowPanel.CurrentJob != null;
      }
    }
  }
}
