/*
 * Toolbar command that applies a fill color to the selected nodes of the workflow panel. It also
 * acts as a color picker target that can be handed a new color. The last picked color is kept and
 * reused by every plain click. Each pick tints the icon with the new color and applies it at once.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using ESRI.ArcGIS.JTXUI;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
    [Guid("5e96305a-ae13-4b9c-a9d7-7781d4bb1360")]
	[ProgId("JTXWorkflowPanel.FillColorPickerCommand")]
    internal class FillColorPickerCommand : BaseWorkflowCommand, IJTXWorkflowColorPicker
    {
        /// <summary>
        /// The starting color, used by OnClick until a color is picked.
        /// </summary>
        System.Drawing.Color m_pColor = System.Drawing.Color.Red;

        public FillColorPickerCommand()
        {
            m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.FillColorPickerCommand";
            m_strCaption = ESRI.ArcGIS.JTXUI.Properties.Resources.CaptionSetFillColor;
            m_strToolTip = ESRI.ArcGIS.JTXUI.Properties.Resources.CaptionSetFillColor;
            SetIcon(ESRI.ArcGIS.JTXUI.Properties.Resources.ColorPickerFillBitmap);
        }

        public override void OnClick()
        {
            m_pWorkflowPanel.SetFillColorOfSelectedNodes(m_pColor);
        }

        public override bool Enabled
        {
            get
            {                
                // Enabled while a job type or workflow is loaded, or while a job's workflow can be
                // edited. Editing needs update and manage rights and an execution that exists and
                // is not ready to work.
                return m_pWorkflowPanel.CurrentJobType != null || m_pWorkflowPanel.CurrentWorkflow != null || (m_pWorkflowPanel.CurrentJob != null && m_pWorkflowPanel.CanUpdate && m_pWorkflowPanel.CanManageWorkflow && m_pWorkflowPanel.CurrentWorkflowExecution != null && !m_pWorkflowPanel.CurrentWorkflowExecution.readyToWork);
            }
        }

        #region IJTXWorkflowColorPicker Members

        public void OnColorPick(System.Drawing.Color newColor)
        {
            m_pColor = newColor;

            // Only exactly opaque black pixels are replaced, compared by ARGB. Near-black
            // antialiased pixels keep their color, and a W by H icon takes W times H pixel reads.
            Bitmap bmpToDrawOn = ESRI.ArcGIS.JTXUI.Properties.Resources.ColorPickerFillBitmap;

            for (int i = 0; i < bmpToDrawOn.Width; i++)
            {
                for (int j = 0; j < bmpToDrawOn.Height; j++)
                {
                    Color currentColor = bmpToDrawOn.GetPixel(i, j);

                    if (currentColor.ToArgb() == System.Drawing.Color.Black.ToArgb())
                        bmpToDrawOn.SetPixel(i, j, m_pColor);
                }
            }
            SetIcon(bmpToDrawOn);

            // A pick applies the color straight away, just as a pick followed by a click would.
            m_pWorkflowPanel.SetFillColorOfSelectedNodes(newColor);
        }

        public System.Drawing.Color CurrentColor
        {
            get { return m_pColor; }
        }

        #endregion
    }
}
