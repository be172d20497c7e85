/*
 * Toolbar commands and tools for the workflow panel: horizontal center alignment, selection,
 * running the current step and picking a line colour. All four constructors take caption, tooltip
 * and icon from Resources. Commands pass OnClick to m_pWorkflowPanel, and tools swap the panel's
 * control tool on Activate and restore the default on Deactivate. Every Enabled getter reads the
 * panel's current job, workflow, execution, selection and permission state.
 */
using ESRI.ArcGIS.JTXUI.Properties;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
  internal class AlignCenterHorizontalCommand : BaseWorkflowCommand
  {
    public AlignCenterHorizontalCommand() : base()
    {
      m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.AlignCenterHorizontalCommand";
      m_strCaption = Resources.CaptionAlignCenterHoriz;
      m_strToolTip = Resources.CaptionAlignCenterHoriz;
      SetIcon(Resources.AlignCenterHorizBitmap);
    }

    public override void OnClick()
    {
      m_pWorkflowPanel.AlignSelectedSteps(subpanelWorkflow.jtxWorkflowAlignment.jtxWorkflowAlignCenterHorizontal);
    }

    public override bool Enabled
    {
      // Aligning needs at least two selected steps. Layout edits are refused once an execution is
      // readyToWork; with no execution at all, only CanUpdate decides.
      get { return m_pWorkflowPanel.CanUpdate && m_pWorkflowPanel.SelectedNodeCount > 1 && ((m_pWorkflowPanel.CurrentWorkflowExecution == null) || (!m_pWorkflowPanel.CurrentWorkflowExecution.readyToWork)); }
    }
  }

  internal class SelectTool : BaseWorkflowTool
  {
    public SelectTool()
    {
      m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.SelectTool";
      m_strCaption = Resources.CaptionSelect;
      m_strToolTip = Resources.CaptionSelect;
      SetIcon(Resources.SelectionPointer16);
    }

    public override void Activate()
    {
      m_pWorkflowPanel.CurrentWorkflowControlTool = subpanelWorkflow.jtxWorkflowTool.jtxWorkflowToolSelect;
    }

    public override void Deactivate()
    {
      base.Deactivate();
      m_pWorkflowPanel.CurrentWorkflowControlTool = subpanelWorkflow.jtxWorkflowTool.jtxWorkflowToolDefault;
    }
  }

  internal class RunCommand : BaseWorkflowCommand
  {
    public RunCommand()
    {
      m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.RunCommand";
      m_strCaption = Resources.CaptionRunCurrentStep;
      m_strToolTip = Resources.CaptionRunCurrentStep;
      SetIcon(Resources.ExecuteStep16);
    }

    public override void OnClick()
    {
      // Auto-run wins when both are possible. Enabled admits either flag, so the else branch is
      // reached only when CanRunCurrentStep holds.
      if (m_pWorkflowPanel.CanAutoRunCurrentStep)
      {
        m_pWorkflowPanel.AutoRunCurrentStep();
      }
      else
      {
        m_pWorkflowPanel.RunCurrentStep();
      }
    }

    public override bool Enabled
    {
      get
      {
        return m_pWorkflowPanel.CanUpdate && 
          (m_pWorkflowPanel.CanRunCurrentStep || m_pWorkflowPanel.CanAutoRunCurrentStep);
      }
    }
  }
    
  internal class LineColorPickerCommand : BaseWorkflowCommand, IJTXWorkflowColorPicker
  {

    /// <summary>
    /// Starts as red until a colour is picked; OnClick applies it to the selected elements and
    /// CurrentColor reports it.
    /// </summary>
    private System.Drawing.Color m_pColor = System.Drawing.Color.Red;

    public LineColorPickerCommand()
    {
        m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.LineColorPickerCommand";
        m_strCaption = Resources.CaptionSetLineColor;
        m_strToolTip = Resources.CaptionSetLineColor;
        SetIcon(Resources.ColorPickerLineBitmap);            
    }
      
    public override void OnClick()
    {
        m_pWorkflowPanel.SetLineColorOfSelectedElements(m_pColor);
    }

    public override bool Enabled
    {
      get
      {
          return (m_pWorkflowPanel.CurrentJobType != null ||
          m_pWorkflowPanel.CurrentWorkflow != null ||
          ((m_pWorkflowPanel.CurrentJob != null) && m_pWorkflowPanel.CanUpdate && m_pWorkflowPanel.CanManageWorkflow &&
          (m_pWorkflowPanel.CurrentWorkflowExecution != null) && 
          (!m_pWorkflowPanel.CurrentWorkflowExecution.readyToWork)));
      }
    }

    #region IJTXWorkflowColorPicker Members

    /// <summary>
    /// Picking stores the colour, recolours the icon and applies the colour to the current
    /// selection at once. A later OnClick reapplies the same colour.
    /// </summary>
    public void OnColorPick(System.Drawing.Color newColor)
    {
        m_pColor = newColor;

        // Get all the black pixels and paint them the new color
        System.Drawing.Bitmap img = Resources.ColorPickerLineBitmap;
        // Only pixels exactly equal to opaque black are replaced, and near-black edge pixels keep
        // their colour. ToArgb is compared because Color equality also weighs the known-colour
        // name, which GetPixel results lack.
        for (int x=0; x<img.Width; x++)
        {
            for (int y=0; y<img.Height; y++)
            {
                System.Drawing.Color color = img.GetPixel(x, y);
                if(color.ToArgb() == System.Drawing.Color.Black.ToArgb())
                    img.SetPixel(x,y, m_pColor);
            }
        }
        // Resetting the icon lets the toolbar button show the chosen line colour.
        this.SetIcon(img);
        m_pWorkflowPanel.SetLineColorOfSelectedElements(newColor);
    }

    /// <summary>
    /// Lets the picker interface read back the last chosen colour, red before any pick.
    /// </summary>
    public System.Drawing.Color CurrentColor
    {
      get { return m_pColor; }
    }

    #endregion
  }
}
