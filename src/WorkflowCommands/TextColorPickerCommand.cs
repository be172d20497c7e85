/*
 * Toolbar command that sets the text color of the selected elements in the workflow panel, and a
 * color picker target that can receive a new color. The most recently picked color is stored and
 * reapplied by each plain click. A pick redraws the command icon in that color and applies the
 * color right away.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ESRI.ArcGIS.JTXUI;
using ESRI.ArcGIS.JTX;

namespace ESRI.ArcGIS.JTXUI.WorkflowCommands
{
    [Guid("bfd42d24-5d5a-415f-8d2e-a9e521a8230b")]
	[ProgId("JTXWorkflowPanel.TextColorPickerCommand")]
    internal class TextColorPickerCommand : BaseWorkflowCommand, IJTXWorkflowColorPicker
    {
        /// <summary>
        /// Text color applied by OnClick until the first pick; it starts as red.
        /// </summary>
        System.Drawing.Color m_pColor = System.Drawing.Color.Red;

        public TextColorPickerCommand()
        {
            m_strName = "ESRI.ArcGIS.JTXUI.WorkflowCommands.TextColorPickerCommand";
            m_strCaption = ESRI.ArcGIS.JTXUI.Properties.Resources.CaptionSetTextColor;
            m_strToolTip = ESRI.ArcGIS.JTXUI.Properties.Resources.CaptionSetTextColor;
            SetIcon(ESRI.ArcGIS.JTXUI.Properties.Resources.ColorPickerTextBitmap);
        }

        public override void OnClick()
        {
            m_pWorkflowPanel.SetTextColorOfSelectedElements(m_pColor);
        }

        public override bool Enabled
        {
            get
            {
                // Enabled for a loaded job type or workflow, or for a job whose workflow is
                // editable. An editable workflow needs update and manage rights and an execution
                // that exists but is not ready to work.
                return m_pWorkflowPanel.CurrentJobType != null || m_pWorkflowPanel.CurrentWorkflow != null || (m_pWorkflowPanel.CurrentJob != null && m_pWorkflowPanel.CanUpdate && m_pWorkflowPanel.CanManageWorkflow && m_pWorkflowPanel.CurrentWorkflowExecution != null && !m_pWorkflowPanel.CurrentWorkflowExecution.readyToWork);
            }
        }

        #region IJTXWorkflowColorPicker Members

        public void OnColorPick(System.Drawing.Color newColor)
        {
             m_pColor = newColor;
 
            // Every pixel whose ARGB value equals opaque black is swapped for the chosen color.
            // Pixels that are merely dark are left as they are.
            Bitmap bmpToDrawOn = ESRI.ArcGIS.JTXUI.Properties.Resources.ColorPickerTextBitmap;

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

            // The picked color is applied at once, with no separate click needed.
            m_pWorkflowPanel.SetTextColorOfSelectedElements(newColor);
        }

        public System.Drawing.Color CurrentColor
        {
            get { return m_pColor; }
        }
        #endregion
    }
}
