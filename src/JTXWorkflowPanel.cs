/*
 * Declares delegate signatures for workflow panel events: a step was executed, with its execution
 * info; a step started; a step stopped; and a general workflow event that carries a
 * subpanelWorkflow.jtxWorkflowEventType value.
 */
using System.Windows.Forms;
using Microsoft.Win32;
using Infragistics.Win.UltraWinDock;
using Infragistics.Win.UltraWinToolbars;

using ESRI.ArcGIS.JTXUI;
using ESRI.ArcGIS.JTX.TomSawyer;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.Utilities;
using ESRI.ArcGIS.JTX.TomSawyer.ExtFactoryEx;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.JTXUI
{
    public delegate void StepExecutedEventHandler(IJTXStep pStep, IJTXExecuteInfo pExecuteInfo);

    public delegate void WorkflowStepStartedHandler();
    public delegate void WorkflowStepStoppedHandler();
    public delegate void WorkflowEventHandler(subpanelWorkflow.jtxWorkflowEventType eventType);

}
