/*
 * Declares a one-method contract through which a workflow tool can be deactivated.
 */
using System.Windows.Forms;

namespace ESRI.ArcGIS.JTXUI
{
    internal interface IJTXWorkflowTool
    {
        void Deactivate();
    }
}
