/*
 * Declares the state of a user control that acts as a job panel, a workflow panel and a workflow
 * execution caller. The state covers the current job type, workflow, database and application; two
 * WorkflowStep lists; permission and mode flags; graph-editor tool objects; step-type tree
 * folders; and the Infragistics toolbar and docking components. None of the fields has an
 * initialiser, so each one holds its type's default value until it is assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.TomSawyer;
using ESRI.ArcGIS.JTX.AxTomSawyer;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinDock;

namespace ESRI.ArcGIS.JTXUI {
	public partial class subpanelWorkflow : UserControl, IJTXJobPanel, IJTXWorkflowExecutionCaller, IJTXWorkflowPanel {
		/// <summary>
		/// The userField value that marks a node as a free text label (annotation) rather than a step.
		/// </summary>
		private const int m_textNode = -999;
		/// <summary>
		/// Starts at 0.
		/// </summary>
		private int m_iInitializedJob;
		private JobCache m_jobCache;
		private IJTXJobType m_pJobType;
		private IJTXWorkflow m_pWorkflow;
		private IJTXDatabase m_pDatabase;
		private IJTXApplication m_pApplication;
		/// <summary>
		/// Two separate lists of the same element type, each null until it is assigned.
		/// </summary>
		private List<WorkflowStep> m_tsList;
		private List<WorkflowStep> m_imList;
		/// <summary>
		/// These four flags and the flags after them start as false.
		/// </summary>
		private bool m_bCanExecuteCurrent;
		private bool m_bCanCheckCurrent;
		private bool m_bCanStartCurrent;
		private bool m_bCanAutoRunCurrent;
		private bool m_bWorkflowModified;
		private bool m_bMouseDown;
		private bool m_bUnattendedMode;
		private string m_strCurrentUser;
		private int m_lCurrentTool;
		private int m_lLastStepExecuted;
		private bool m_bLoadingLayout;
		private bool m_bAddingNode;
		/// <summary>
		/// This uses the nested jtxWorkflowTool type, unlike m_lCurrentTool, which is a plain int.
		/// </summary>
		private subpanelWorkflow.jtxWorkflowTool m_eCurrentWorkflowTool;
		/// <summary>
		/// Five folder nodes for the step-type tree, each null until it is created.
		/// </summary>
		private TreeNode m_pProceduralFolderNode;
		private TreeNode m_pExecutableFolderNode;
		private TreeNode m_pProgramFolderNode;
		private TreeNode m_pQuestionFolderNode;
		private TreeNode m_pFileURLFolderNode;
		private bool m_bHeldJobNotAssigned;
		/// <summary>
		/// Holds DateTime.MinValue until it is first set.
		/// </summary>
		private DateTime m_pTreeViewMouseDownTime;
		private TSToolManager m_pToolManager;
		/// <summary>
		/// Only the select, add-edge and add-text tools have specialised TomSawyer types; the
		/// others are typed as the general TSTool.
		/// </summary>
		private TSSelectTool toolSelectTool;
		private TSTool toolPanTool;
		private TSTool toolMouseZoom;
		private TSTool toolMarqueeZoom;
		private TSTool toolTool;
		private TSAddEdgeTool toolAddEdge;
		private TSAddNodeTool toolAddText;
		private TreeNode m_pSelectedNode;
		/// <summary>
		/// These colours are stored as ints, not as Color values.
		/// </summary>
		private int StepOutlineColor;
		private int EdgeColor;
		private bool m_bChangedSteps;
		private int m_lHandleID;
		private int m_iLineColor;
		private int m_iTextColor;
		private bool m_bShowStepIDs;
		private bool m_bHasHolds;
		private bool m_bInitializedOnClick;
		private bool m_bShowInfraCustomize;
		private bool m_bForceWorkflowRefresh;
		private ImageList imageList1;
		private Panel panel1;
		private ContextMenu contextMenu1;
		private MenuItem menuRunStep;
		private MenuItem menuProperties;
		private MenuItem menuCheck;
		/// <summary>
		/// The workflow graph is shown through the AxTomSawyer ActiveX wrapper.
		/// </summary>
		private AxTSUnicodeGraphEditorControl tsWorkflow;
		private Panel panel2;
		private Splitter splitter1;
		private TreeView treeViewStepTypes;
		private MenuItem menuSetCurrentStep;
		private ContextMenu contextMenuStepType;
		private MenuItem menuAddStepType;
		private MenuItem menuEditStepType;
		private TextBox txtSearch;
		private UltraToolbarsManager m_toolbarManager;
		private UltraToolbarsDockArea _Workflow_Toolbars_Dock_Area_Left;
		private UltraToolbarsDockArea _Workflow_Toolbars_Dock_Area_Right;
		private UltraToolbarsDockArea _Workflow_Toolbars_Dock_Area_Top;
		private UltraToolbarsDockArea _Workflow_Toolbars_Dock_Area_Bottom;
		private Timer timerToolRefresh;
		private AutoHideControl _subpanelWorkflowAutoHideControl;
		private UltraDockManager m_docMgrTools;
		private UnpinnedTabArea _subpanelWorkflowUnpinnedTabAreaTop;
		private UnpinnedTabArea _subpanelWorkflowUnpinnedTabAreaBottom;
		private UnpinnedTabArea _subpanelWorkflowUnpinnedTabAreaLeft;
		private UnpinnedTabArea _subpanelWorkflowUnpinnedTabAreaRight;
		private WindowDockingArea windowDockingArea1;
		private DockableWindow dockableWindow1;
		private IContainer components;
		/// <summary>
		/// These fields keep the delegate instances for the job-updated and job-invalidated handler
		/// types.
		/// </summary>
		private OnJobUpdatedEventHandler m_onJobUpdated;
		private OnJobInvalidatedEventHandler m_onJobInvalidated;
	}
}
