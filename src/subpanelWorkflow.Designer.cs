using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinDock;
using ESRI.ArcGIS.JTX.TomSawyer;
using ESRI.ArcGIS.JTX.AxTomSawyer;
using ESRI.ArcGIS.JTXUI.Properties;
using ESRI.ArcGIS.JTXUI.WorkflowCommands;

namespace ESRI.ArcGIS.JTXUI
{
	public partial class subpanelWorkflow
	{
		/// <summary>
		/// The command behind each toolbar tool, by the tool's key (the command's name).
		/// </summary>
		private Dictionary<string, IJTXToolbarItem> m_toolMap;
		private BaseWorkflowTool m_pActiveTool;
		private MenuItem menuDelete;

		public subpanelWorkflow()
		{
			InitializeComponent();
			m_jobCache = new JobCache(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.imageList1 = new ImageList(this.components);
			this.panel1 = new Panel();
			this.tsWorkflow = new AxTSUnicodeGraphEditorControl();
			this.panel2 = new Panel();
			this.txtSearch = new TextBox();
			this.treeViewStepTypes = new TreeView();
			this.splitter1 = new Splitter();
			this.contextMenu1 = new ContextMenu();
			this.menuRunStep = new MenuItem();
			this.menuSetCurrentStep = new MenuItem();
			this.menuCheck = new MenuItem();
			this.menuDelete = new MenuItem();
			this.menuProperties = new MenuItem();
			this.contextMenuStepType = new ContextMenu();
			this.menuAddStepType = new MenuItem();
			this.menuEditStepType = new MenuItem();
			this.timerToolRefresh = new Timer(this.components);
			this.m_toolbarManager = new UltraToolbarsManager(this.components);
			this._Workflow_Toolbars_Dock_Area_Left = new UltraToolbarsDockArea();
			this._Workflow_Toolbars_Dock_Area_Right = new UltraToolbarsDockArea();
			this._Workflow_Toolbars_Dock_Area_Top = new UltraToolbarsDockArea();
			this._Workflow_Toolbars_Dock_Area_Bottom = new UltraToolbarsDockArea();
			this.m_docMgrTools = new UltraDockManager(this.components);
			this._subpanelWorkflowAutoHideControl = new AutoHideControl();
			this._subpanelWorkflowUnpinnedTabAreaTop = new UnpinnedTabArea();
			this._subpanelWorkflowUnpinnedTabAreaBottom = new UnpinnedTabArea();
			this._subpanelWorkflowUnpinnedTabAreaLeft = new UnpinnedTabArea();
			this._subpanelWorkflowUnpinnedTabAreaRight = new UnpinnedTabArea();
			this.windowDockingArea1 = new WindowDockingArea();
			this.dockableWindow1 = new DockableWindow();
			this.SuspendLayout();
			//
			// tsWorkflow: the diagram, filling the panel
			//
			this.tsWorkflow.Dock = DockStyle.Fill;
			this.tsWorkflow.AllowDrop = true;
			this.tsWorkflow.rightMouseDownOnObject += this.tsWorkflow_rightMouseDownOnObject;
			this.tsWorkflow.rightMouseUpOnObject += this.tsWorkflow_rightMouseUpOnObject;
			this.tsWorkflow.leftMouseUpOnObject += this.tsWorkflow_leftMouseUpOnObject;
			this.tsWorkflow.postAddObject += this.tsWorkflow_postAddObject;
			this.tsWorkflow.preDeleteObject += this.tsWorkflow_preDeleteObject;
			this.tsWorkflow.postDeleteObjects += this.tsWorkflow_postDeleteObjects;
			this.tsWorkflow.doubleClickOnObject += this.tsWorkflow_doubleClickOnObject;
			this.tsWorkflow.preMoveObjects += this.tsWorkflow_preMoveObjects;
			this.tsWorkflow.postMoveObjects += this.tsWorkflow_postMoveObjects;
			this.tsWorkflow.preResizeObject += this.tsWorkflow_preResizeObject;
			this.tsWorkflow.postResizeObject += this.tsWorkflow_postResizeObject;
			this.tsWorkflow.preReconnectEdge += this.tsWorkflow_preReconnectEdge;
			this.tsWorkflow.postReconnectEdge += this.tsWorkflow_postReconnectEdge;
			this.tsWorkflow.mouseMoveOnObject += this.tsWorkflow_mouseMoveOnObject;
			this.tsWorkflow.postSelect += this.tsWorkflow_postSelect;
			this.tsWorkflow.Resize += this.tsWorkflow_Resize;
			this.tsWorkflow.DragEnter += this.tsWorkflow_DragEnter;
			this.tsWorkflow.DragDrop += this.tsWorkflow_DragDrop;
			this.panel1.Dock = DockStyle.Fill;
			this.panel1.Controls.Add(this.tsWorkflow);
			//
			// graph editor tools; the select tool starts as the active one
			//
			this.m_pToolManager = this.tsWorkflow.toolManager;
			this.toolSelectTool = new TSSelectTool();
			this.toolPanTool = new TSPanTool();
			this.toolMouseZoom = new TSZoomTool();
			this.toolMarqueeZoom = new TSMarqueeZoomTool();
			this.toolAddEdge = new TSAddEdgeTool();
			this.toolAddText = new TSAddNodeTool();
			this.m_pToolManager.rootTool = this.toolSelectTool;
			//
			// step-types pane: search box above the tree, docked on the left
			//
			this.txtSearch.Dock = DockStyle.Top;
			this.txtSearch.Text = Resources.EnterFilter;
			this.txtSearch.TextChanged += this.txtSearch_TextChanged;
			this.txtSearch.Enter += this.txtSearch_Enter;
			this.txtSearch.Leave += this.txtSearch_Leave;
			this.treeViewStepTypes.Dock = DockStyle.Fill;
			this.treeViewStepTypes.HideSelection = false;
			this.treeViewStepTypes.MouseDown += this.treeViewStepTypes_MouseDown;
			this.treeViewStepTypes.MouseMove += this.treeViewStepTypes_MouseMove;
			this.treeViewStepTypes.MouseUp += this.treeViewStepTypes_MouseUp;
			this.treeViewStepTypes.MouseClick += this.treeViewStepTypes_MouseClick;
			this.treeViewStepTypes.AfterSelect += this.treeViewStepTypes_AfterSelect;
			this.treeViewStepTypes.NodeMouseDoubleClick += this.treeViewStepTypes_NodeMouseDoubleClick;
			this.panel2.Dock = DockStyle.Fill;
			this.panel2.Controls.Add(this.treeViewStepTypes);
			this.panel2.Controls.Add(this.txtSearch);
			this.panel2.Resize += this.panel2_Resize;
			this.dockableWindow1.Dock = DockStyle.Fill;
			this.dockableWindow1.Controls.Add(this.panel2);
			this.windowDockingArea1.Dock = DockStyle.Left;
			this.windowDockingArea1.Width = 200;
			this.windowDockingArea1.Controls.Add(this.dockableWindow1);
			this.m_docMgrTools.ControlPanes.Add(new DockableControlPane(this.panel2));
			this._subpanelWorkflowUnpinnedTabAreaTop.Dock = DockStyle.Top;
			this._subpanelWorkflowUnpinnedTabAreaBottom.Dock = DockStyle.Bottom;
			this._subpanelWorkflowUnpinnedTabAreaLeft.Dock = DockStyle.Left;
			this._subpanelWorkflowUnpinnedTabAreaRight.Dock = DockStyle.Right;
			foreach (UnpinnedTabArea pArea in new UnpinnedTabArea[] { this._subpanelWorkflowUnpinnedTabAreaTop, this._subpanelWorkflowUnpinnedTabAreaBottom, this._subpanelWorkflowUnpinnedTabAreaLeft, this._subpanelWorkflowUnpinnedTabAreaRight })
			{
				pArea.Size = Size.Empty;
				pArea.Owner = this.m_docMgrTools;
			}
			this.splitter1.Dock = DockStyle.Left;
			this.splitter1.SplitterMoved += this.splitter1_SplitterMoved;
			//
			// contextMenu1: actions on a step or path of the diagram
			//
			this.menuRunStep.Text = "&Run";
			this.menuRunStep.Click += this.menuRunStep_Click;
			this.menuSetCurrentStep.Text = "&Set as Current Step";
			this.menuSetCurrentStep.Click += this.menuSetCurrentStep_Click;
			this.menuCheck.Text = "&Check";
			this.menuCheck.Click += this.menuCheck_Click;
			this.menuDelete.Text = Resources.Delete;
			this.menuDelete.Click += this.menuDelete_Click;
			this.menuProperties.Text = Resources.Properties;
			this.menuProperties.Click += this.menuProperties_Click;
			this.contextMenu1.MenuItems.AddRange(new MenuItem[] { this.menuRunStep, this.menuSetCurrentStep, this.menuCheck, this.menuDelete, this.menuProperties });
			//
			// contextMenuStepType: add or edit a step type from the tree
			//
			this.menuAddStepType.Text = "&Add Step Type...";
			this.menuAddStepType.Click += this.menuAddStepType_Click;
			this.menuEditStepType.Text = "&Edit Step Type...";
			this.menuEditStepType.Click += this.menuEditStepType_Click;
			this.contextMenuStepType.MenuItems.AddRange(new MenuItem[] { this.menuAddStepType, this.menuEditStepType });
			//
			// toolbars: one tool per command, the key being the command's name
			//
			this.m_toolMap = new Dictionary<string, IJTXToolbarItem>();
			UltraToolbar pConfig = new UltraToolbar("m_toolbarWorkflowConfig");
			UltraToolbar pExecution = new UltraToolbar("m_toolbarWorkflowExecution");
			UltraToolbar pNavigation = new UltraToolbar("m_toolbarWorkflowNavigation");
			AddTools(pConfig, new CommitCommand(), new ValidateCommand(), new SaveWorkflowCommand(), new ClearWorkflowCommand(), new DeleteCommand(),
				new PathTool(), new TextTool(), new AlignLeftCommand(), new AlignRightCommand(), new AlignTopCommand(), new AlignBottomCommand(),
				new AlignCenterHorizontalCommand(), new AlignCenterVerticalCommand(), new DistributeHorizontalCommand(), new DistributeVerticalCommand(),
				new FillColorPickerCommand(), new LineColorPickerCommand(), new TextColorPickerCommand());
			AddTools(pExecution, new RunCommand(), new CheckCommand(), new StartCommand(), new AssignCommand(), new ChangeStepPercentageCommand());
			AddTools(pNavigation, new SelectTool(), new IdentifyTool(), new PanTool(), new ZoomInTool(), new ContinuousZoomTool(), new FixedZoomInCommand(),
				new FixedZoomOutCommand(), new FitToWindowCommand(), new ZoomToCurrentStepCommand(), new PrintCommand());
			pExecution.Visible = false;
			this.m_toolbarManager.Toolbars.AddRange(pConfig, pExecution, pNavigation);
			this.m_toolbarManager.ToolClick += this.m_toolbarManager_ToolClick;
			this.m_toolbarManager.PropertyChanged += this.m_toolbarManager_PropertyChanged;
			this._Workflow_Toolbars_Dock_Area_Left.DockedPosition = DockedPosition.Left;
			this._Workflow_Toolbars_Dock_Area_Left.ToolbarsManager = this.m_toolbarManager;
			this._Workflow_Toolbars_Dock_Area_Right.DockedPosition = DockedPosition.Right;
			this._Workflow_Toolbars_Dock_Area_Right.ToolbarsManager = this.m_toolbarManager;
			this._Workflow_Toolbars_Dock_Area_Top.DockedPosition = DockedPosition.Top;
			this._Workflow_Toolbars_Dock_Area_Top.ToolbarsManager = this.m_toolbarManager;
			this._Workflow_Toolbars_Dock_Area_Bottom.DockedPosition = DockedPosition.Bottom;
			this._Workflow_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.m_toolbarManager;
			//
			// timerToolRefresh: enables each tool as its command says
			//
			this.timerToolRefresh.Interval = 500;
			this.timerToolRefresh.Tick += this.timerToolRefresh_Tick;
			this.timerToolRefresh.Enabled = true;
			//
			// subpanelWorkflow
			//
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.windowDockingArea1);
			this.Controls.Add(this._subpanelWorkflowAutoHideControl);
			this.Controls.Add(this._subpanelWorkflowUnpinnedTabAreaLeft);
			this.Controls.Add(this._subpanelWorkflowUnpinnedTabAreaRight);
			this.Controls.Add(this._subpanelWorkflowUnpinnedTabAreaTop);
			this.Controls.Add(this._subpanelWorkflowUnpinnedTabAreaBottom);
			this.Controls.Add(this._Workflow_Toolbars_Dock_Area_Left);
			this.Controls.Add(this._Workflow_Toolbars_Dock_Area_Right);
			this.Controls.Add(this._Workflow_Toolbars_Dock_Area_Bottom);
			this.Controls.Add(this._Workflow_Toolbars_Dock_Area_Top);
			this.Name = "subpanelWorkflow";
			this.Size = new Size(640, 480);
			this.Leave += this.Workflow_Leave;
			this.EnabledChanged += this.Workflow_EnabledChanged;
			this.VisibleChanged += this.subpanelWorkflow_VisibleChanged;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Attaches each command to this panel and puts a tool for it on the toolbar: a colour
		/// picker for the colour commands, a state button for tools, a button otherwise.
		/// </summary>
		private void AddTools(UltraToolbar pToolbar, params BaseWorkflowCommand[] pCommands)
		{
			foreach (BaseWorkflowCommand pCommand in pCommands)
			{
				pCommand.Attach(this);
				ToolBase pTool;
				if (pCommand is IJTXWorkflowColorPicker)
					pTool = new PopupColorPickerTool(pCommand.Name);
				else if (pCommand is BaseWorkflowTool)
					pTool = new StateButtonTool(pCommand.Name);
				else
					pTool = new ButtonTool(pCommand.Name);
				pTool.SharedProps.Caption = pCommand.Caption;
				pTool.SharedProps.ToolTipText = pCommand.ToolTip;
				pTool.SharedProps.AppearancesSmall.Appearance.Image = pCommand.Icon;
				pToolbar.Tools.Add(pTool);
				m_toolMap[pCommand.Name] = pCommand;
			}
		}

		private void m_toolbarManager_ToolClick(object sender, ToolClickEventArgs e)
		{
			if (!m_toolMap.ContainsKey(e.Tool.Key))
				return;
			BaseWorkflowTool pTool = m_toolMap[e.Tool.Key] as BaseWorkflowTool;
			if (pTool == null)
			{
				((IJTXToolbarButton)m_toolMap[e.Tool.Key]).OnClick();
				return;
			}
			if (m_pActiveTool != null)
				m_pActiveTool.Deactivate();
			pTool.Activate();
			m_pActiveTool = pTool;
			for (int i = 0; i < m_toolbarManager.Toolbars.Count; i++)
				for (int j = 0; j < m_toolbarManager.Toolbars[i].Tools.Count; j++)
					if (m_toolbarManager.Toolbars[i].Tools[j] is StateButtonTool)
						((StateButtonTool)m_toolbarManager.Toolbars[i].Tools[j]).Checked = m_toolbarManager.Toolbars[i].Tools[j] == e.Tool;
		}

		private void tsWorkflow_DragEnter(object sender, DragEventArgs e)
		{
			e.Effect = e.Data.GetDataPresent(DataFormats.StringFormat) ? DragDropEffects.Copy : DragDropEffects.None;
		}

		private void tsWorkflow_DragDrop(object sender, DragEventArgs e)
		{
			// The tree's MouseUp is lost to the drag, so the drag is disarmed here.
			m_bMouseDown = false;
			Point pGraph = tsWorkflow.ClientToGraph(tsWorkflow.PointToClient(new Point(e.X, e.Y)));
			AddNode(pGraph.X, pGraph.Y);
		}
	}
}
