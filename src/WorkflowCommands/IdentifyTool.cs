/*
 * A tool that, when activated, switches the workflow panel's control into identify mode. Attaching
 * and deactivating are left entirely to the base tool.
 */
using ESRI.ArcGIS.JTXUI;
using ESRI.ArcGIS.JTXUI.Properties;
using ESRI.ArcGIS.JTXUI.WorkflowCommands;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
  /// <summary>
  /// Summary description for IdentifyTool.
  /// </summary>
  internal class IdentifyTool : BaseWorkflowTool
  {
    public IdentifyTool()
    {
      m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.IdentifyTool";
      m_strCaption = Resources.CaptionIdentifyObject;
      m_strToolTip = Resources.CaptionIdentifyObject;
      SetIcon(Resources.Identify16);
    }

    public override void Attach(object initData)
    {
      base.Attach(initData);
    }

    public override void Activate()
    {
      // Activation does not call the base Activate. It only sets the panel's current control tool.
      m_pWorkflowPanel.CurrentWorkflowControlTool = subpanelWorkflow.jtxWorkflowTool.jtxWorkflowToolIdentify;
    }

    public override void Deactivate()
    {
      base.Deactivate();
    }
  }
}
