/*
 * A toolbar command that asks the workflow panel to line up the selected steps along their bottom
 * edge.
 */
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTXUI;
using ESRI.ArcGIS.JTXUI.Properties;
using ESRI.ArcGIS.JTXUI.WorkflowCommands;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
  /// <summary>
  /// Summary description for AlignBottomCommand.
  /// </summary>
  internal class AlignBottomCommand : BaseWorkflowCommand
  {
    public AlignBottomCommand()
    {
      m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.AlignBottomCommand";
      m_strCaption = Resources.CaptionAlignBottom;
      m_strToolTip = Resources.CaptionAlignBottom;
      SetIcon(Resources.AlignBottomBitmap);
    }

    public override void OnClick()
    {
      m_pWorkflowPanel.AlignSelectedSteps(subpanelWorkflow.jtxWorkflowAlignment.jtxWorkflowAlignBottom);
    }

    public override bool Enabled
    {
      get
      {
        // Enabled only when the panel allows updates and at least two steps are selected. In
        // addition, there must be no current workflow execution, or the execution must not be
        // ready to work.
        return m_pWorkflowPanel.CanUpdate && m_pWorkflowPanel.SelectedNodeCount > 1 &&
          (m_pWorkflowPanel.CurrentWorkflowExecution == null || m_pWorkflowPanel.CurrentWorkflowExecution.readyToWork==false);
      }
    }

  }
}
