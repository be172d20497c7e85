using System.Drawing;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
  /// <summary>
  /// A toolbar item: its name is the key of its tool on the panel's toolbars.
  /// </summary>
  public interface IJTXToolbarItem
  {
    string Name { get; }
    string Caption { get; }
    string ToolTip { get; }
    Bitmap Icon { get; }
  }

  /// <summary>
  /// A toolbar item that can be clicked; the panel's timer enables its tool from Enabled.
  /// </summary>
  public interface IJTXToolbarButton : IJTXToolbarItem
  {
    bool Enabled { get; }
    void OnClick();
  }

  /// <summary>
  /// Base of the workflow panel's commands: name, caption, tooltip and icon, and the panel it
  /// works on once attached.
  /// </summary>
  public abstract class BaseWorkflowCommand : IJTXToolbarButton
  {
    protected string m_strName;
    protected string m_strCaption;
    protected string m_strToolTip;
    protected subpanelWorkflow m_pWorkflowPanel;
    private Bitmap m_pIcon;

    protected void SetIcon(Bitmap pIcon)
    {
      m_pIcon = pIcon;
    }

    public virtual void Attach(object initData)
    {
      m_pWorkflowPanel = initData as subpanelWorkflow;
    }

    public virtual void OnClick()
    {
    }

    public virtual bool Enabled
    {
      get { return true; }
    }

    public virtual bool Visible
    {
      get { return true; }
    }

    public string Name
    {
      get { return m_strName; }
    }

    public string Caption
    {
      get { return m_strCaption; }
    }

    public string ToolTip
    {
      get { return m_strToolTip; }
    }

    public Bitmap Icon
    {
      get { return m_pIcon; }
    }
  }

  /// <summary>
  /// Base of the panel's tools: one is active at a time; clicking another deactivates it and
  /// activates the new one.
  /// </summary>
  public abstract class BaseWorkflowTool : BaseWorkflowCommand, IJTXWorkflowTool
  {
    public virtual void Activate()
    {
    }

    public virtual void Deactivate()
    {
    }
  }
}
