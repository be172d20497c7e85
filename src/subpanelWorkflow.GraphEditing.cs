/*
 * Handles the workflow graph editor's mouse, add, move, resize, reconnect and delete events, and
 * keeps the workflow configuration's steps and paths in step with the graph's nodes and edges.
 * Step nodes carry their IJTXStep in userObject, and edges carry a Path object that mirrors the
 * configuration path between two steps. The handlers share m_bWorkflowModified, which any change
 * sets and SaveWorkflow clears, and m_elementColors, which holds per-element colors keyed by graph
 * object ID. AddNode raises m_bAddingNode around its add command, and m_bLoadingLayout suppresses
 * add handling, so that tsWorkflow_postAddObject can tell a step node from a free text label.
 * ShowProperties and DeleteSelected_GraphAndDB act on the editor's current selection, so the mouse
 * handlers select the clicked object before calling them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.Utilities;
using ESRI.ArcGIS.JTXUI;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.JTX.TomSawyer;
using ESRI.ArcGIS.JTX.TomSawyer.ExtFactoryEx;
using ESRI.ArcGIS.JTX.AxTomSawyer;

namespace ESRI.ArcGIS.JTXUI
{
	public partial class subpanelWorkflow : UserControl, IJTXJobPanel, IJTXWorkflowExecutionCaller, IJTXWorkflowPanel
	{
		#region Event Handlers

		/// <summary>
		/// Clears the selection and selects the clicked node, edge or edge label. For a node it
		/// also chooses which step items the context menu will show. The step items appear only
		/// when the user can update and the job's execution exists and is ready to work; otherwise
		/// they are hidden and their Tags are cleared.
		/// </summary>
		private void tsWorkflow_rightMouseDownOnObject(object sender, _DTSGraphEditorEvents_rightMouseDownOnObjectEvent e)
		{
			try
			{
                tsWorkflow.selectedGraph.deselectAll(null);
				if (e.graphObject.isNode() || e.graphObject.isEdge() || e.graphObject.isEdgeLabel())
				{
					tsWorkflow.graphManager.selectObject(e.graphObject, true);

					if (e.graphObject.isNode())
					{
						IJTXWorkflowExecution pExec = GetWFExec();
						if (CanUpdate && pExec != null && pExec.readyToWork)
						{
							// Login names are compared after upper-casing both, so "user" and
							// "USER" count as the same assignee.
							bool bAssigned = m_jobCache.CachedJob.AssignedTo.ToUpper() == GetCurrentJTXUser().ToUpper();
							bool bCurrent = this.IsCurrent(e.graphObject);
							bool bComplete = pExec.StepsComplete();
							bool bValid = (CanUpdate && CanRunCurrentStep);

							// Setting the current step is offered only to the assigned user, on a
							// step that is not already current, when step setting is allowed and
							// the steps are not all complete.
							menuSetCurrentStep.Visible = bAssigned && !bCurrent && CanSetStep && !bComplete;
							menuRunStep.Visible = (bCurrent) && bValid;
							menuCheck.Visible = bCurrent;
							menuSetCurrentStep.Tag = e.graphObject;
							menuRunStep.Tag = e.graphObject;
							menuCheck.Tag = e.graphObject;
						}
						else
						{
							menuSetCurrentStep.Visible = false;
							menuRunStep.Visible = false;
							menuCheck.Visible = false;
							menuSetCurrentStep.Tag = null;
							menuRunStep.Tag = null;
							menuCheck.Tag = null;
						}
					}
				}
				tsWorkflow.invalidate(true);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Shows contextMenu1 at the cursor, converted to this control's coordinates. Edges and
		/// edge labels get the menu with all step items hidden. Step nodes reuse the visibility
		/// chosen on mouse-down, and nodes marked as text labels with m_textNode get no menu at
		/// all.
		/// </summary>
		private void tsWorkflow_rightMouseUpOnObject(object sender, _DTSGraphEditorEvents_rightMouseUpOnObjectEvent e)
		{
			TSGraphObject pGObj = e.graphObject;
			Point pCursor = PointToClient(Cursor.Position);
			if (e.graphObject.isEdge() || e.graphObject.isEdgeLabel())
			{
				menuSetCurrentStep.Visible = false;
				menuRunStep.Visible = false;
				menuCheck.Visible = false;
				contextMenu1.Show(this, pCursor);
			}
			else if (e.graphObject.isNode() && e.graphObject.userField != m_textNode)
			{
				contextMenu1.Show(this, pCursor);
			}
		}

		private void tsWorkflow_postAddObject(object sender, _DTSGraphEditorEvents_postAddObjectEvent e)
		{
			try
			{
				// While the layout loads, added objects are ignored, so no paths are written and the
				// modified flag is left unchanged.
				if (m_bLoadingLayout)
					return;

				// A new edge is kept only if both end nodes carry a step. Otherwise, for example
				// when one end is a text label, the edge is removed from the graph again.
				if (e.graphObject.isEdge())
				{
					TSEdge pEdge = (TSEdge)e.graphObject;
					if (pEdge.sourceNode.isNode())
					{
						TSNode pFrom = pEdge.sourceNode;
						TSNode pTo = pEdge.toNode;
						IJTXWorkflowConfiguration pWFDefCfg = GetWFConfig();

						IJTXStep pSrcStep = (IJTXStep)pFrom.userObject;
						IJTXStep pTargStep = (IJTXStep)pTo.userObject;

						if (pSrcStep != null & pTargStep != null)
						{
							// Add the required path to the database
							pWFDefCfg.AddPath(pSrcStep.StepID, pTargStep.StepID, 52204, "");

							// Set the Edge user object
							Path pPath = new Path(); 
							pPath.SourceStep = pSrcStep.StepID; 
							pPath.TargetStep = pTargStep.StepID;
							pEdge.userObject = pPath;

							// Set the line color of the path
							if (pEdge.view is TSECurvedEdgeView)
							{
								TSECurvedEdgeView pView = (TSECurvedEdgeView)pEdge.view;
								pView.arrowHeadColor = m_iLineColor;
								pView.color = m_iLineColor;
							}
							else if (pEdge.view is TSEPropertyEdgeView)
							{
								TSEPropertyEdgeView pView = (TSEPropertyEdgeView)pEdge.view;
								pView.arrowHeadColor = m_iLineColor;
								pView.color = m_iLineColor;
							}
							// The edge's outline color is recorded under its graph ID, and the
							// label's text color is recorded separately under the label's own ID.
							ElementColorInfo pInfo = new ElementColorInfo();
							pInfo.OutlineColor = m_iLineColor;
							m_elementColors[pEdge.ID] = pInfo;

							// Add the edge label that indicates the default assignment
							TSEdgeLabel pLabel = (TSEdgeLabel)pEdge.addLabel(pPath.LabelValue(pFrom.name));
							pLabel.view.nameColor = m_iTextColor;
							pInfo = new ElementColorInfo();
							pInfo.LabelColor = m_iTextColor;
							m_elementColors[pLabel.ID] = pInfo;

							// Set the label to be centered on the line
							pLabel.orientation = TSLabelOrientation.TSLOEdgeVertical;
							pLabel.setOffset(0, 0, true);
						}
						else
						{
							tsWorkflow.selectedGraph.removeEdge((TSBEdge)pEdge);
							tsWorkflow.invalidate(true);
						}
					}
				}
				else if (e.graphObject.isNode())
				{
					// A node that arrives while AddNode is not running is treated as a free text
					// label. Marking it with m_textNode makes the right-click handler skip its
					// context menu.
					TSNode pNode = (TSNode)e.graphObject;
                    if (!m_bAddingNode)
                    {
                        // Mark this object as an additional label
                        pNode.userField = m_textNode;
                        // Set the label line color
                        TSEShapeView pView = (TSEShapeView)pNode.view;
                        pView.borderColor = m_iLineColor;
                        pView.nameColor = m_iTextColor;
                        ElementColorInfo pInfo = new ElementColorInfo();
                        pInfo.FillColor = LabelBackColor;
                        pInfo.OutlineColor = m_iLineColor;
                        pInfo.LabelColor = m_iTextColor;
                        m_elementColors[pNode.ID] = pInfo;
                    }
				}
				// The modified flag is set for every handled addition, including the case above
				// where a new edge was removed.
				m_bWorkflowModified = true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// The event is marked handled on both paths. When deletion is allowed, it is done by
		/// DeleteSelected_GraphAndDB, which asks first and removes both the configuration records
		/// and the graph objects. Deletion is refused without update or manage rights, or while the
		/// execution is ready to work.
		/// </summary>
		private void tsWorkflow_preDeleteObject(object sender, _DTSGraphEditorEvents_preDeleteObjectEvent e)
		{
			IJTXWorkflowExecution pExec = GetWFExec();
			if (!CanUpdate || !CanManageWorkflow || (pExec != null && pExec.readyToWork))
			{
				e.handled = true;
				return;
			}
			DeleteSelected_GraphAndDB();
			e.handled = true;
		}

		private void tsWorkflow_doubleClickOnObject(object sender, _DTSGraphEditorEvents_doubleClickOnObjectEvent e)
		{
			try
			{
				if (e.graphObject.isEdge() || e.graphObject.isNode() || e.graphObject.isEdgeLabel())
				{
					// A double-clicked edge label stops inline editing and selects its owning edge
					// instead. ShowProperties then sees exactly one edge.
					if (e.graphObject.isEdgeLabel())
					{
						TSEdgeLabel pLabel = (TSEdgeLabel)e.graphObject;
                        pLabel.view.disableInPlaceEditing = true;
						tsWorkflow.graphManager.selectObject(pLabel.ownerEdge, true);
					}

					// Don't allow label editing if task is already being executed
					IJTXWorkflowExecution pExec = GetWFExec();
					// While the execution is ready to work, inline node editing and edge dragging
					// are switched off before the properties dialog opens.
					if (pExec != null && pExec.readyToWork)
					{
						if (e.graphObject.isNode())
						{
							TSNode pNode = (TSNode)e.graphObject;
							pNode.view.disableInPlaceEditing = true;
						}
                        else if (e.graphObject.isEdge())
                        {
                            TSEdge pEdge = (TSEdge)e.graphObject;
                            pEdge.view.disableDragEdge = true;
                        }
                    }
					ShowProperties();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		private void tsWorkflow_preMoveObjects(object sender, _DTSGraphEditorEvents_preMoveObjectsEvent e)
		{
			IJTXWorkflowExecution pExec = GetWFExec();
			// Moves are blocked when the current tool value is 12, without update or manage
			// rights, or while the execution is ready to work.
			if (m_lCurrentTool == 12 || !CanUpdate || !CanManageWorkflow || (pExec != null && pExec.readyToWork))
				e.handled = true;
		}

		private void tsWorkflow_preResizeObject(object sender, _DTSGraphEditorEvents_preResizeObjectEvent e)
		{
			IJTXWorkflowExecution pExec = GetWFExec();
			if (!CanUpdate || !CanManageWorkflow || (pExec != null && pExec.readyToWork))
				e.handled = true;
		}

		private void tsWorkflow_preReconnectEdge(object sender, _DTSGraphEditorEvents_preReconnectEdgeEvent e)
		{
			IJTXWorkflowExecution pExec = GetWFExec();
			// Reconnection uses the same blocking conditions as moving.
			if (m_lCurrentTool == 12 || !CanUpdate || !CanManageWorkflow || (pExec != null && pExec.readyToWork))
				e.handled = true;
		}

		private void menuRunStep_Click(object sender, EventArgs e)
		{
			RunCurrentStep();
		}

		private void menuDelete_Click(object sender, EventArgs e)
		{
			DeleteSelected_GraphAndDB();
			tsWorkflow.invalidate(true);
		}

		private void menuProperties_Click(object sender, EventArgs e)
		{
			ShowProperties();
		}

		private void menuCheck_Click(object sender, EventArgs e)
		{
			CheckCurrentStep();
		}

		/// <summary>
		/// Fits the whole graph in the window but caps the zoom at 1.0, so a small graph is never
		/// magnified.
		/// </summary>
		private void tsWorkflow_Resize(object sender, EventArgs e)
		{
			tsWorkflow.fitInWindow();
			if (tsWorkflow.zoomLevel() > 1.0)
				tsWorkflow.zoom(1.0f);
		}

		private void tsWorkflow_postMoveObjects(object sender, _DTSGraphEditorEvents_postMoveObjectsEvent e)
		{
			m_bWorkflowModified = true;

		}

		private void tsWorkflow_postDeleteObjects(object sender, _DTSGraphEditorEvents_postDeleteObjectsEvent e)
		{
			m_bWorkflowModified = true;
		}

		/// <summary>
		/// Moves one end of a Path to the step on the node it was reconnected to, then replaces the
		/// configuration path. If the new node carries no step, the handler returns with the event
		/// still marked handled and nothing changed.
		/// </summary>
		private void tsWorkflow_postReconnectEdge(object sender, _DTSGraphEditorEvents_postReconnectEdgeEvent e)
		{
			e.handled = true;
			IJTXWorkflowConfiguration pWFDefCfg = GetWFConfig();
			Path pPath = (Path)e.edge.userObject;
			// The original endpoints are captured before the Path is changed, because RemovePath
			// needs the old source and target pair.
			int iOrigSrc = pPath.SourceStep;
			int iOrigTarg = pPath.TargetStep;

			IJTXStep pStep = (IJTXStep)e.newNode.userObject;
			if (pStep == null)
				return;
			// Change the edge data
			if (e.reconnectingTarget)
				pPath.TargetStep = pStep.StepID;
			else
				pPath.SourceStep = pStep.StepID;

			// Change the database values
			if (pPath.Default)
			{
				pWFDefCfg.RemovePath(iOrigSrc, iOrigTarg);
				pWFDefCfg.AddPath(pPath.SourceStep, pPath.TargetStep, 52204, pPath.GetPathName());
			}
			else
			{
				for (int i = 0; i < pPath.GetValues().Length; i++)
				{
					pWFDefCfg.RemovePath(iOrigSrc, iOrigTarg);
					pWFDefCfg.AddPath(pPath.SourceStep, pPath.TargetStep, (int)pPath.GetValues().GetValue(i), pPath.GetPathName());
				}
			}
			e.handled = false;
			m_bWorkflowModified = true;
		}

		/// <summary>
		/// The resized node's width and height are applied to every selected node. A
		/// multi-selection therefore ends up sharing one size.
		/// </summary>
		private void tsWorkflow_postResizeObject(object sender, _DTSGraphEditorEvents_postResizeObjectEvent e)
		{
			if (e.graphObject.isNode())
			{
				TSNode pResized = (TSNode)e.graphObject;
				LayoutTools.ResizeSteps(tsWorkflow.selectedGraph.selectedNodeList(), pResized.width, pResized.height);
				tsWorkflow.invalidate(true);
			}

			m_bWorkflowModified = true;
		}

		/// <summary>
		/// Leaving the control prompts to save only when a job is cached.
		/// </summary>
		private void Workflow_Leave(object sender, EventArgs e)
		{
			if (m_jobCache.IsJobCached)
			{
				PromptSave();
			}
		}

		private void tsWorkflow_mouseMoveOnObject(object sender, _DTSGraphEditorEvents_mouseMoveOnObjectEvent e)
		{
			if (m_lCurrentTool == 12)
				e.handled = true;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Maps the workflow tool enum to one of the editor tools and installs it as the tool
		/// manager's root tool. Identify and Default both map to the select tool, and an unmatched
		/// value leaves the current tool in place.
		/// </summary>
		private void SetTool(jtxWorkflowTool eToolType)
		{
			TSTool pTool = null;

			switch (eToolType)
			{
				case jtxWorkflowTool.jtxWorkflowToolPan:
					pTool = toolPanTool;
					break;
				case jtxWorkflowTool.jtxWorkflowToolZoomIn:
					pTool = toolMarqueeZoom;
					break;
				case jtxWorkflowTool.jtxWorkflowToolZoomContinuous:
					pTool = toolMouseZoom;
					break;
				case jtxWorkflowTool.jtxWorkflowToolSelect:
					pTool = toolSelectTool;
					break;
                case jtxWorkflowTool.jtxWorkflowToolAddEdge:
                    pTool = toolAddEdge;
                    break;
                case jtxWorkflowTool.jtxWorkflowToolText:
                    //Set text as default node
                    TSEShapeView view = (TSEShapeView)tsWorkflow.factory.newNodeView("TomSawyer.DefaultExtFactory#TSEShapeView");
                    tsWorkflow.factory.defaultNodeView = view;
                    view.shape = TSENodeShape.TSEShapeText;
                    view.fitToNameMode = TSNameFitMode.TSNameFitNone;
                    view.backgroundColor = ColorTranslator.ToWin32(Color.White);
                    view.resizable = true;

                    pTool = toolAddText;
                    toolAddText.defaultNodeName = "New Label";
                    toolAddText.defaultToolTipText = "";
					break;
				case jtxWorkflowTool.jtxWorkflowToolIdentify:
                    pTool = toolSelectTool;
					break;
				case jtxWorkflowTool.jtxWorkflowToolDefault:
					pTool = toolSelectTool;
					break;
			}
			if (pTool != null)
				m_pToolManager.rootTool = pTool;
		}

		/// <summary>
		/// Creates a configuration step from the selected tree node's Tag, cast to int, then adds a
		/// graph node for it at x, y. It returns early when no tree node is selected or the
		/// selected one has no parent. The finally block clears m_bAddingNode on every exit,
		/// including early returns and exceptions.
		/// </summary>
		private void AddNode(int x, int y)
		{
			try
			{
				try
				{
					if (m_pSelectedNode == null)
						return;

					if (m_pSelectedNode.Parent == null)
						return;

					// Set before the add command runs, so the node-added handler does not mark the
					// new node as a text label.
					m_bAddingNode = true; 

					int iNewID = -1;
					IJTXStep pStep = null;
					IJTXWorkflowConfiguration pWFDefCfg = GetWFConfig();
					iNewID = pWFDefCfg.AddStep((int)m_pSelectedNode.Tag);
					pStep = pWFDefCfg.GetStep(iNewID);
					if (pStep == null)
						return;

					IJTXStepType2 pStepType = (IJTXStepType2)pStep;

					tsWorkflow.selectedGraph.deselectAll(null);

					// Create a command
					TSAddNodeCmd pCmd = (TSAddNodeCmd)tsWorkflow.factory.newCommand("TSAddNodeCmd");

					// Create a node view and set its properties
					TSEShapeView view = (TSEShapeView)tsWorkflow.factory.newNodeView("TomSawyer.DefaultExtFactory#TSEShapeView");
					// The node shape comes from the step type's IndicatorShape, and the view is
					// installed as the factory default before the add command executes.
					tsWorkflow.factory.defaultNodeView = view;
					view.shape = GetShapeType(pStepType.IndicatorShape);
					view.backgroundColor = NodeColor;

					// Create a node in the graph using the command, and set its view
					pCmd.init(tsWorkflow.graph, 0, 0, true);
					tsWorkflow.graphManager.execute(pCmd);
					TSNode newNode = pCmd.createdNode;
                    newNode.moveTo(x, y, true);

                    //Always update node label when we add node.
					string sName = m_pSelectedNode.Text;
					// With step IDs shown, a step named "Edit" with CommonID 7 is labelled
					// "Edit\n(7)".
					if (m_bShowStepIDs)
						sName = sName + "\n(" + pStep.CommonID.ToString() + ")";
                    newNode.name = sName;
					

					newNode.userObject = pStep;

					ElementColorInfo pInfo = new ElementColorInfo();
					pInfo.FillColor = m_iFillColor;
					pInfo.LabelColor = m_iTextColor;
					pInfo.OutlineColor = m_iLineColor;
					m_elementColors[newNode.ID] = pInfo;

					// Every new step node starts at 100 by 50, with inline name editing off.
					newNode.width = 100;
					newNode.height = 50;
                    newNode.view.disableInPlaceEditing = true;

					// Both the WinForms Invalidate and the editor's own invalidate are called.
					tsWorkflow.Invalidate(true);
					tsWorkflow.invalidate(true);
					tsWorkflow.Focus();
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
			}
			finally
			{
				m_bAddingNode = false; 
			}
		}

		/// <summary>
		/// Removes a step from the configuration only; the graph node is left alone. Only the
		/// outgoing paths returned by GetAllNextSteps are removed before the step itself. Failures
		/// are shown in a message box.
		/// </summary>
		private void RemoveStep(TSDNode node)
		{
			try
			{
				IJTXWorkflowConfiguration pWFDefCfg = GetWFConfig();
				IJTXStep pStep = (IJTXStep)node.userObject;
				if (pStep == null)
					return;

				int iStep = pStep.StepID;

				IEnumerator pEnum = pWFDefCfg.GetAllNextSteps(iStep).GetEnumerator();
				while (pEnum.MoveNext())
				{
					int iNext = (int)pEnum.Current;
					pWFDefCfg.RemovePath(iStep, iNext);
				}

				// Remove step
				pWFDefCfg.RemoveStep(iStep);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Asks once, then deletes the selected edges and nodes from both the configuration and the
		/// graph. Edges go first, while their end nodes and steps are still in the graph to read
		/// step IDs from. A path is removed from the configuration only when both ends carry steps.
		/// </summary>
		private void DeleteSelected_GraphAndDB()
		{
			try
			{
				TSDList pNodeList = tsWorkflow.selectedGraph.selectedNodeList();
				TSDList pEdgeList = tsWorkflow.selectedGraph.selectedEdgeList(true);
				IJTXWorkflowConfiguration pWFDefCfg = GetWFConfig();
				// With nothing selected there is no prompt, and the method only redraws.
				if (pNodeList.length + pEdgeList.length > 0)
				{
					DialogResult rs = MessageBox.Show(ESRI.ArcGIS.JTXUI.Properties.Resources.DeleteObjects, ESRI.ArcGIS.JTXUI.Properties.Resources.Delete, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					if (rs == DialogResult.Yes)
					{
						// Remove all edges
						IEnumerator pEnum = pEdgeList.GetEnumerator();
						while (pEnum.MoveNext())
						{
							TSEdge pEdge = (TSEdge)pEnum.Current;
							IJTXStep pFrom = (IJTXStep)pEdge.sourceNode.userObject;
							IJTXStep pTo = (IJTXStep)pEdge.targetNode.userObject;
							if (pFrom != null && pTo != null)
							{
								int iFrom = pFrom.StepID;
								int iTo = pTo.StepID;
								pWFDefCfg.RemovePath(iFrom, iTo);
							}
							tsWorkflow.selectedGraph.removeEdge((TSBEdge)pEdge);
						}

						// Remove all nodes
						pEnum = pNodeList.GetEnumerator();
						while (pEnum.MoveNext())
						{
							TSNode pNode = (TSNode)pEnum.Current;
							IJTXStep pStep = (IJTXStep)pNode.userObject;
							if (pStep != null)
							{
								int iStep = pStep.StepID;
								pWFDefCfg.RemoveStep(iStep);
							}
							tsWorkflow.selectedGraph.removeNode((TSBNode)pNode);
						}
						tsWorkflow.Invalidate();
						m_bWorkflowModified = true;
					}
				}
				tsWorkflow.invalidate(true);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Opens the properties dialog for the single selected node or edge. Any other selection
		/// count shows a message instead. The busy cursor is restored in finally on every exit,
		/// including the early returns.
		/// </summary>
		private void ShowProperties()
		{
			try
			{
				Cursor = Cursors.AppStarting;

				TSDList pNodeList = tsWorkflow.selectedGraph.selectedNodeList();
				TSDList pEdgeList = tsWorkflow.selectedGraph.selectedEdgeList(true);

				if (pNodeList.length + pEdgeList.length != 1)
				{
					Message(ESRI.ArcGIS.JTXUI.Properties.Resources.SelectOneOnly);
					return;
				}

				IEnumerator pEnum = null;

				// Since the two counts sum to one, exactly one of the lists holds the object.
				if (pNodeList.length == 1) 
					pEnum = pNodeList.GetEnumerator();
				else 
					pEnum = pEdgeList.GetEnumerator();

				pEnum.MoveNext(); 
				TSGraphObject pObj = (TSGraphObject)pEnum.Current; 

				IJTXWorkflowConfiguration pWFDefCfg = GetWFConfig();
				IJTXWorkflowExecution pExec = GetWFExec();

				if (pObj.isNode())
				{
					TSNode pNode = (TSNode)pObj; 
					if (pNode == null || pNode.userObject == null || !(pNode.userObject is IJTXStep))
							return;

					int iStepID = ((IJTXStep)(pNode.userObject)).StepID; 
					IJTXStep pStep = pWFDefCfg.GetStep(iStepID);
					if (pStep == null)
						return;
 
					int iOrigStep = pStep.StepID;
					// The original assignee is upper-cased here so a reassignment made in the
					// dialog can be detected afterwards without regard to case.
					string sOrigLoginName = pStep.AssignedTo.ToUpper();
					// If the job has not yet been instantiated, then users can update pretty much anything,
					bool bCanUpdate = pExec != null ? (pExec as IJTXJob).Stage != jtxJobStage.jtxJobStageComplete : true;
					// but if it has, users can only update the task name,
					bCanUpdate = bCanUpdate && ((pExec != null && pExec.readyToWork) || CanManageWorkflow);
					// and nothing at all if they don't have access to the workflow.
					bool bReadOnly = (pExec == null || (!pExec.readyToWork && CanManageWorkflow));
					StepPropertiesForm frmStepProps = 
						new StepPropertiesForm(m_pDatabase, pStep, pNode.name, bReadOnly, CheckPrivileges, bCanUpdate);
					if (frmStepProps.ShowDialog(this) == DialogResult.OK) 
					{
						// On a real reassignment with a cached job, an assign-step action is
						// logged if that activity type is configured, and a step-assigned
						// notification is sent. [STEP] has the form "Name (ID)", for example "Edit
						// (12)".
						if (m_jobCache.IsJobCached && sOrigLoginName != frmStepProps.Step.AssignedTo.ToUpper())
						{
							IPropertySet pps = new PropertySetClass();
							IJTXStepType pStepType = (IJTXStepType)pStep;
							string sStepProp = "" + pStepType.Name + " (" + pStep.StepID.ToString() + ")";
							pps.SetProperty("[STEP]", sStepProp);
							pps.SetProperty("[CUR_STEP_USER]", frmStepProps.Step.AssignedTo);
							if (ConfigurationCache.GetActivityType(Constants.ACTTYPE_ASSIGN_STEP) != null)
								m_jobCache.CachedJob.LogJobAction(ConfigurationCache.GetActivityType(Constants.ACTTYPE_ASSIGN_STEP), pps, "");
							JobUtilities.SendNotification(Constants.NOTIF_STEP_ASSIGNED, m_pDatabase, m_jobCache.CachedJob, pps);
						}

						// The node label takes the dialog's StepLabel whenever OK is pressed,
						// whether or not the assignee changed.
						pNode.name = frmStepProps.StepLabel;
						m_bWorkflowModified = true;
						tsWorkflow.invalidate(true);
					}
					frmStepProps.Dispose();
				}
				else if (pObj.isEdge())
				{
					TSEdge pEdge = (TSEdge)pObj;
					TSNode pFrom = pEdge.sourceNode;
					TSNode pTo = pEdge.targetNode;
					PathProperties frmEdgeProps = new PathProperties(CanManageWorkflow);
					// The path dialog is editable only while the execution is absent or not ready
					// to work.
					frmEdgeProps.SetEditable((pExec == null || !pExec.readyToWork), pExec == null);
					frmEdgeProps.PathObject = (Path)pEdge.userObject;

					// The old path values are kept so unchanged edits can be detected after the
					// dialog closes.
					bool bOldDefault = frmEdgeProps.PathObject.Default;
					int[] iaOldPathValues = frmEdgeProps.PathObject.GetValues();
					string sOldName = frmEdgeProps.PathObject.GetPathName();
					jtxAssignmentType eOldType = frmEdgeProps.PathObject.AssignedType; 
					string sOldUser = frmEdgeProps.PathObject.AssignedTo;
					long lOldStatusID = frmEdgeProps.PathObject.StatusID;

					if (frmEdgeProps.ShowProperties(this))
					{
						bool bNewDefault = frmEdgeProps.PathObject.Default;
						int[] iaNewPathValues = frmEdgeProps.PathObject.GetValues();
						string sNewName = frmEdgeProps.PathObject.GetPathName();
						jtxAssignmentType eNewType = frmEdgeProps.PathObject.AssignedType;
						string sNewUser = frmEdgeProps.PathObject.AssignedTo;
						long lNewStatusID = frmEdgeProps.PathObject.StatusID;

						// Check whether any values have changed
						if (bOldDefault)
						{
							if (bNewDefault && sNewName == sOldName &&
								eNewType == eOldType && sNewUser == sOldUser && lNewStatusID == lOldStatusID)
								return;
						}
						if (!bOldDefault && !bNewDefault && CompareArray(iaOldPathValues, iaNewPathValues) &&
							sNewName == sOldName &&
							eNewType == eOldType && sNewUser == sOldUser && lNewStatusID == lOldStatusID)
							return;
						
						// Attach new extended properties
						IPropertySet ps = new PropertySetClass();
						// These extended properties go with each AddPath through
						// IJTXWorkflowConfiguration2.
						ps.SetProperty("AssignedType", frmEdgeProps.PathObject.AssignedType);
						ps.SetProperty("AssignedTo", frmEdgeProps.PathObject.AssignedTo);
						ps.SetProperty("StatusID", frmEdgeProps.PathObject.StatusID);
						// This edge only has one label.
						pEnum = pEdge.labelList.GetEnumerator();
						pEnum.MoveNext();
						TSDEdgeLabel pLabel = (TSDEdgeLabel)pEnum.Current;
						// The edge's only label is renamed from the updated Path and the source
						// node's name.
						pLabel.name = frmEdgeProps.PathObject.LabelValue(((TSDNode)pEdge.sourceNode).name);

						IJTXStep pOldFrom = (IJTXStep)pFrom.userObject;
						IJTXStep pOldTo = (IJTXStep)pTo.userObject;
						// The old path is removed, then re-added once if it is default, or once
						// per value otherwise. Values {3, 5}, for example, give two AddPath calls.
						pWFDefCfg.RemovePath(pOldFrom.StepID, pOldTo.StepID);
						if (bNewDefault)
						{
							((IJTXWorkflowConfiguration2)pWFDefCfg).AddPath(pOldFrom.StepID, pOldTo.StepID, 52204, sNewName, ps);
						}
						else
						{
							for (int i = 0; i < iaNewPathValues.Length; i++)
								((IJTXWorkflowConfiguration2)pWFDefCfg).AddPath(pOldFrom.StepID, pOldTo.StepID, iaNewPathValues[i], sNewName, ps);
						}
						tsWorkflow.invalidate(true);
						m_bWorkflowModified = true;
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Validates the workflow, saves the model and then the layout. When a job is cached it
		/// also logs the update, sends a notification and raises m_onJobUpdated. It returns false
		/// on failed validation or on an exception, which is shown to the user.
		/// </summary>
		private bool SaveWorkflow()
		{
			try
			{
				IJTXWorkflowConfiguration pWFDefCfg = GetWFConfig();
				if (ValidateWorkflow())
				{
					// Save model in the database
					pWFDefCfg.SaveModel();
					bool bLayoutSaved = SaveLayout();

					// A failed layout save leaves the workflow marked modified, yet the method
					// still returns true.
					m_bWorkflowModified = !bLayoutSaved;
					if (m_jobCache.IsJobCached)
					{
						JobUtilities.LogJobAction(m_pDatabase, m_jobCache.CachedJob, 
							Constants.ACTTYPE_UPDATE_WORKFLOW, "", null);
						JobUtilities.SendNotification(Constants.NOTIF_WORKFLOW_UPDATED, m_pDatabase, m_jobCache.CachedJob, null); 
						// Listeners on OnJobUpdated are told the job changed only when a job is cached.
						if (m_onJobUpdated != null)
							m_onJobUpdated(this, new JobUpdatedEventArgs());
					}
					// Report success
					if (m_pApplication != null)
						m_pApplication.StatusMessage = ESRI.ArcGIS.JTXUI.Properties.Resources.JobWorkflowUpdated;

					return true;
				}
				else
					return false;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
				return false;
			}
		}
		#endregion
	}
}
