/*
 * Declares a contract for a color picker: it receives a picked color and exposes the current
 * color.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ESRI.ArcGIS.JTXUI
{
    internal interface IJTXWorkflowColorPicker
    {
        void OnColorPick(Color newColor);
        Color CurrentColor
        {
            get;
        }
    }
}
