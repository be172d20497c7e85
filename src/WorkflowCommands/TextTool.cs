using ESRI.ArcGIS.JTXUI.Properties;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
  internal class TextTool : BaseWorkflowTool
  {
    public TextTool()
    {
      m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.TextTool";
      m_strCaption = Resources.CaptionText;
      m_strToolTip = Resources.CaptionText;
      SetIcon(Resources.TextBitmap);
    }

    public override bool Enabled
    {
      get
      {
        // Same rule as the path tool: definition editing, or a manageable job whose execution is
        // not readyToWork.
        return m_pWorkflowPanel.CurrentJobType != null || m_pWorkflowPanel.CurrentWorkflow != null ||
          (m_pWorkflowPanel.CurrentJob != null && m_pWorkflowPanel.CanUpdate && m_pWorkflowPanel.CanManageWorkflow &&
          m_pWorkflowPanel.CurrentWorkflowExecution != null && !m_pWorkflowPanel.CurrentWorkflowExecution.readyToWork);
      }
    }

    public override void Activate()
    {
      // While this tool is active, clicks in the panel add text labels.
      m_pWorkflowPanel.CurrentWorkflowControlTool = subpanelWorkflow.jtxWorkflowTool.jtxWorkflowToolText;
    }

    public override void Deactivate()
    {
      base.Deactivate();
      m_pWorkflowPanel.CurrentWorkflowControlTool = subpanelWorkflow.jtxWorkflowTool.jtxWorkflowToolDefault;
    }
  }
}
