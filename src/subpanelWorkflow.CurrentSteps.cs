/*
 * Shows which steps of the cached job are current in the workflow graph, and decides what the user
 * may do with them. MarkCurrentSteps recolours nodes and edges from the base colours in
 * m_elementColors, fading steps that are out of play or already executed. It also refills
 * m_pCurrentNodes and m_pCurrentStepNames. IsCurrent reads that node list, and GetCurrentStep
 * relies on IsCurrent, so the CanXxxCurrent checks see the new marking only because
 * MarkCurrentSteps fills the list before computing the flags. ChooseNextSteps asks the user to
 * pick a path through the ChooseNext dialog when the engine offers several.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Xml;

using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinDock;
using ESRI.ArcGIS.JTX.AxTomSawyer;
using ESRI.ArcGIS.JTX.TomSawyer;
using ESRI.ArcGIS.JTX.TomSawyer.ExtFactoryEx;
using ESRI.ArcGIS.JTX;


namespace ESRI.ArcGIS.JTXUI
{
	public partial class subpanelWorkflow : System.Windows.Forms.UserControl, IJTXJobPanel, ESRI.ArcGIS.JTX.IJTXWorkflowExecutionCaller, IJTXWorkflowPanel
	{
		/// <summary>
		/// Switches between execution mode and configuration mode. When the job is ready to work,
		/// the configurator panel, its pane, the splitter and the config toolbar are hidden, and
		/// the current steps are re-marked without resetting executed flags.
		/// </summary>
		void UpdateCtrlLayout(bool bCenterAtPoint)
		{
			// Editing the step-type tree is allowed only when the control can update, whichever
			// mode is chosen below.
			bool bCanUpdate = this.CanUpdate;
			IJTXWorkflowExecution pWFExec = this.GetWFExec();
			treeViewStepTypes.Enabled = bCanUpdate;
			// A null execution object counts as not ready, so the configurator layout is shown.
			bool bReadyToWork = (pWFExec != null && pWFExec.readyToWork);
            Infragistics.Win.UltraWinToolbars.UltraToolbar configToolbar = m_toolbarManager.Toolbars["m_toolbarWorkflowConfig"];
            Infragistics.Win.UltraWinToolbars.UltraToolbar executionToolbar = m_toolbarManager.Toolbars["m_toolbarWorkflowExecution"];
            Infragistics.Win.UltraWinToolbars.UltraToolbar navigationToolbar = m_toolbarManager.Toolbars["m_toolbarWorkflowNavigation"];

            if (bReadyToWork)
            {
                panel2.Hide();
                if (this.m_docMgrTools.ControlPanes.Count > 0)
                    this.m_docMgrTools.ControlPanes[0].Closed = true; //hide the configurator panel
                this.m_docMgrTools.ShowUnpinnedTabAreas = Infragistics.Win.DefaultableBoolean.False; 
                splitter1.Hide();

                // swap toolbars ans panels
                configToolbar.Visible = false;
                executionToolbar.Visible = true;
				MarkCurrentSteps(m_jobCache.CachedJob, false, bCenterAtPoint);
			}
			else // use configurator panel
			{
				panel2.Show();
                if (this.m_docMgrTools.ControlPanes.Count > 0)
                    this.m_docMgrTools.ControlPanes[0].Closed = false; //show the configurator panel
                this.m_docMgrTools.ShowUnpinnedTabAreas = Infragistics.Win.DefaultableBoolean.True; 
                splitter1.Show();
                // swap toolbars
                configToolbar.Visible = true;
                executionToolbar.Visible = false;
			}
		}

		/// <summary>
		/// Centres on the current steps and also zooms.
		/// </summary>
		public void ZoomToCurrentSteps()
		{
			PanToCurrentSteps(true);
		}

		/// <summary>
		/// Centres the view on the average position of the nodes whose step IDs are in the engine's
		/// current-step list. Unlike MarkCurrentSteps, this does not depend on the job stage.
		/// </summary>
		public void PanToCurrentSteps(bool bZoom)
		{
			if (m_jobCache.IsJobCached)
			{
				ESRI.ArcGIS.JTX.IJTXWorkflowExecution2 pWFExec = m_jobCache.CachedJob as ESRI.ArcGIS.JTX.IJTXWorkflowExecution2;
				System.Array pCurrentSteps = pWFExec.GetCurrentSteps();
				IEnumerator nodeEnum = tsWorkflow.selectedGraph.nodeList.GetEnumerator();
				IEnumerator currentStepEnum = pCurrentSteps.GetEnumerator();
				nodeEnum.Reset();
				int totalX = 0;
				int totalY = 0;
				int nNodes = 0;
				while (nodeEnum.MoveNext())
				{
					ESRI.ArcGIS.JTX.TomSawyer.TSNode pNode = nodeEnum.Current as ESRI.ArcGIS.JTX.TomSawyer.TSNode;
					ESRI.ArcGIS.JTX.IJTXStep pStep = pNode.userObject as ESRI.ArcGIS.JTX.IJTXStep;
					if (pStep != null)
					{
						int stepId = pStep.StepID;
						// The current-step enumerator is rewound for every node, because each node
						// is compared against the whole list.
						currentStepEnum.Reset();
						while (currentStepEnum.MoveNext())
						{
							if (stepId == (int)currentStepEnum.Current)
							{
								totalX += pNode.x;
								totalY += pNode.y;
								nNodes++;
							}
						}
					}
				}
				// With no matching nodes nothing moves, which also avoids dividing by zero.
				// Integer division truncates: nodes at (100,50) and (301,151) centre at (200,100).
				if (nNodes > 0)
				{
					tsWorkflow.centerPageAt(totalX/nNodes, totalY/nNodes);
					if (bZoom)
						tsWorkflow.zoom(2);
				}
			}
		}

		/// <summary>
		/// Recolours every step node and path edge for pJob. It then recomputes the four
		/// m_bCan...Current flags and optionally recentres the view. The flags and lists are reset
		/// before the try block, so they stay false and empty if the method returns early or
		/// throws. The ID check returns before the try block, so the closing "~MarkCurrentSteps"
		/// log entry is written only after the try block is entered.
		/// </summary>
		void MarkCurrentSteps(ESRI.ArcGIS.JTX.IJTXJob pJob, bool bResetExecuted, bool CenterAtPoint)
		{
			//It is possible that user start to switch to another job right after the call to MarkCurrentSteps
			//Before the call is ended, the cached job will be replaced with the new job
			//Here just to check whether the job that triggerred this call is the cached job, continue if yes, ignore if not
			m_pDatabase.LogMessage(ESRI.ArcGIS.JTX.jtxLogLevel.jtxLogLevelEntrance, 1000, "MarkCurrentSteps");
			if (pJob.ID != m_jobCache.CachedJob.ID) 
				return;

            ESRI.ArcGIS.JTX.IJTXWorkflowExecution2 pWFExec2 = (ESRI.ArcGIS.JTX.IJTXWorkflowExecution2)pJob;
			ESRI.ArcGIS.JTX.IJTXWorkflowConfiguration pWFConfig = (ESRI.ArcGIS.JTX.IJTXWorkflowConfiguration)pJob;
			m_bCanCheckCurrent = false;
			m_bCanExecuteCurrent = false;
			m_bCanAutoRunCurrent = false;
			m_bCanStartCurrent = false;
            m_pCurrentStepNames.Clear();
            m_pCurrentNodes.Clear();

			try
			{
				tsWorkflow.selectedGraph.deselectAll(null);
				// StepsInPlay is copied into a list so that Contains can be used for each node and
				// edge below.
				System.Array pCurrentSteps = pWFExec2.GetCurrentSteps();
				int[] StepsInPlay = pWFExec2.StepsInPlay();
				List<int> StepsInPlayList = new List<int>(StepsInPlay);

				// Steps are highlighted as current only in these two stages. In any other stage no
				// node is marked, m_pCurrentNodes stays empty and GetCurrentStep sees no marked
				// node.
				bool bFlagAsCurrent = (pJob.Stage == jtxJobStage.jtxJobStageRevisionAndReview ||
					pJob.Stage == jtxJobStage.jtxJobStageQAQA);

				if (pCurrentSteps == null)
					return;

				IEnumerator nodeEnum = tsWorkflow.selectedGraph.nodeList.GetEnumerator();
				IEnumerator currentStepEnum = pCurrentSteps.GetEnumerator();

				nodeEnum.Reset();

				int totalX = 0;
				int totalY = 0;
				int nNodes = 0;

				while (nodeEnum.MoveNext())
				{
					ESRI.ArcGIS.JTX.TomSawyer.TSNode pNode = (ESRI.ArcGIS.JTX.TomSawyer.TSNode)nodeEnum.Current;
					ESRI.ArcGIS.JTX.IJTXStep pStep = (ESRI.ArcGIS.JTX.IJTXStep)pNode.userObject;
					if (pStep != null)
					{
						// Base colours are looked up by graph element ID. The highlight colours
						// from ConfigurationCache are passed through GetTSColor together with
						// these base colours.
						ElementColorInfo ci = m_elementColors[pNode.ID];

						int stepId = pStep.StepID;
						bool bAutoRun = pStep.AutoRun;
						bool bCurrent = false;
				

						currentStepEnum.Reset();
						while (currentStepEnum.MoveNext())
						{
							int curStepId = (int)currentStepEnum.Current;
							if (stepId == curStepId)
							{
								if (bFlagAsCurrent)
								{
									((TSEShapeView)pNode.view).backgroundColor = GetTSColor(ConfigurationCache.WorkflowSelectedStepFillColor,ci.FillColor);
									((TSEShapeView)pNode.view).borderColor = GetTSColor(ConfigurationCache.WorkflowSelectedStepOutlineColor, ci.OutlineColor);
									((TSEShapeView)pNode.view).borderWidth = ConfigurationCache.WorkflowSelectedStepOutlineWidth;
									((TSEShapeView)pNode.view).nameColor = GetTSColor(ConfigurationCache.WorkflowSelectedStepTextColor, ci.LabelColor);
									bCurrent = true;
                                    m_pCurrentStepNames.Add(((ESRI.ArcGIS.JTX.IJTXStepType)pStep).Name);
                                    m_pCurrentNodes.Add(pNode.ID);
									totalX += pNode.x;
									totalY += pNode.y;
									nNodes++;

									// Only current steps can have their executed flag cleared, and
									// only when the caller asks for it.
									if (bResetExecuted && pStep.HasBeenExecuted)
									{
										pStep.HasBeenExecuted = false;
									}
									// Once a node matches, the rest of the current-step list is
									// skipped.
									break;
								}
							}
						}

						if (!bCurrent)
						{
							TSEShapeView pSV = (TSEShapeView)pNode.view;

							// Non-current nodes get the plain 1-pixel border. They are faded when
							// their step is not in play or has already been executed; otherwise
							// they get their base colours.
							pSV.borderWidth = 1;

							if (!StepsInPlayList.Contains(pStep.StepID) || pStep.HasBeenExecuted)
							{
								if (!IsCurrent(pNode))
								{                                   
									pSV.backgroundColor = FadeColor(ci.FillColor);
									pSV.borderColor = FadeColor(ci.OutlineColor);
									pSV.nameColor = FadeColor(ci.LabelColor);
									continue;
								}
							}
							pSV.backgroundColor = ci.FillColor;
							pSV.borderColor = ci.OutlineColor;
							pSV.nameColor = ci.LabelColor;
						}
					}
				}
                m_pDatabase.LogMessage(ESRI.ArcGIS.JTX.jtxLogLevel.jtxLogLevelEntrance, 1000, "MarkCurrentSteps_StepsColored");

				// These run after the loop because each one calls GetCurrentStep, which depends on
				// the m_pCurrentNodes list built above.
				m_bCanStartCurrent = CanStartCurrent(pJob);
				m_bCanCheckCurrent = CanCheckCurrent(pJob);
				m_bCanExecuteCurrent = CanExecuteCurrent(pJob);
				m_bCanAutoRunCurrent = CanAutoRunCurrent(pJob);

				// Each edge takes its look from its source step: the line, arrowhead and label
				// colours are faded under the same rule used for nodes, unless the source node is
				// current.
				IEnumerator pEnum = tsWorkflow.selectedGraph.edgeList.GetEnumerator();
				pEnum.Reset();
				while (pEnum.MoveNext())
				{
					TSEdge pEdge = (TSEdge)pEnum.Current;
					Path p = (Path)pEdge.userObject;
					ESRI.ArcGIS.JTX.IJTXStep s = pWFConfig.GetStep(p.SourceStep);

					TSECurvedEdgeView cv = (TSECurvedEdgeView)pEdge.view;
					ElementColorInfo ci = m_elementColors[pEdge.ID];
					int outlineColor = ci.OutlineColor;
					int labelColor = ci.LabelColor;

					if (!StepsInPlayList.Contains(s.StepID) || s.HasBeenExecuted)
					{
						if (!IsCurrent(pEdge.sourceNode))
						{
							outlineColor = FadeColor(ci.OutlineColor);
							labelColor = FadeColor(ci.LabelColor);
						}
					}

					cv.color = outlineColor;
					cv.arrowHeadColor = outlineColor;

					IEnumerator labelEnum = pEdge.labelList.GetEnumerator();
					labelEnum.Reset();
					while (labelEnum.MoveNext())
					{
						TSEdgeLabel el = (TSEdgeLabel)labelEnum.Current;
						ESRI.ArcGIS.JTX.TomSawyer.TSLabelView l = el.view;
						l.nameColor = labelColor;
					}
				}

				tsWorkflow.invalidate(true);

				// Unattended mode ends once the job has no current steps left.
				if (m_bUnattendedMode && pCurrentSteps.Length == 0)
					m_bUnattendedMode = false;

				if (CenterAtPoint)
				{
					if (ConfigurationCache.AutoFitWorkflow)
					{
						tsWorkflow.fitInWindow();
					}
					else
					{
						// If the whole graph fits inside the control's size, it is centred on its
						// bounding box. Otherwise the view is centred on the average position of
						// the current nodes, if there are any.
						TSRect rect = tsWorkflow.selectedGraph.getBoundingRect(true);
						if (rect.height <= tsWorkflow.Height && rect.width <= tsWorkflow.Width)
							tsWorkflow.centerPageAt((rect.left+rect.right)/2, (rect.top+rect.bottom)/2);
						else if (nNodes > 0)
						{
							int totalXAvg = totalX/nNodes;
							int totalYAvg = totalY/nNodes;
							tsWorkflow.centerPageAt(totalXAvg,totalYAvg);
						}
					}
				}
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message);
			}
			finally
			{ 
				m_pDatabase.LogMessage(ESRI.ArcGIS.JTX.jtxLogLevel.jtxLogLevelEntrance, 1000, "~MarkCurrentSteps"); 
			}
		}

		
		/// <summary>
		/// Returns false when there is no job, no marked step or more than one ambiguous step, and
		/// also when the single step runs outside the application. Otherwise it returns true.
		/// </summary>
		private bool CanExecuteCurrent(ESRI.ArcGIS.JTX.IJTXJob pJob)
		{
			if (pJob == null)
				return false;

			int nodeId = GetCurrentStep();
			if (nodeId != 0 && nodeId != -1)
			{
				ESRI.ArcGIS.JTX.IJTXWorkflowConfiguration pWFConfig = (ESRI.ArcGIS.JTX.IJTXWorkflowConfiguration)pJob;
				ESRI.ArcGIS.JTX.IJTXStep pStep = pWFConfig.GetStep(nodeId);
				ESRI.ArcGIS.JTX.IJTXStepType pStepType = (ESRI.ArcGIS.JTX.IJTXStepType)pStep;
				if (pStepType.ExecutionType == jtxExecutionType.jtxExecuteOutside)
					return false;
			}
			else if (nodeId <= 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// A step can be checked off unless it is required, not yet executed and runs inside the
		/// application. For example, an unexecuted, non-skippable step that runs inside gives
		/// false.
		/// </summary>
		private bool CanCheckCurrent(ESRI.ArcGIS.JTX.IJTXJob pJob)
		{
			if (pJob == null)
				return false;

			int nodeId = GetCurrentStep();
			if (nodeId <= 0)
			{
				return false;
			}

			ESRI.ArcGIS.JTX.IJTXWorkflowConfiguration pWFConfig = (ESRI.ArcGIS.JTX.IJTXWorkflowConfiguration)pJob;
			ESRI.ArcGIS.JTX.IJTXStep pStep = pWFConfig.GetStep(nodeId);
			ESRI.ArcGIS.JTX.IJTXStepType pStepType = (ESRI.ArcGIS.JTX.IJTXStepType)pStep;
			if (!pStep.CanSkip && !pStep.HasBeenExecuted && pStepType.ExecutionType != jtxExecutionType.jtxExecuteOutside)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Blocks starting only when the step has already been started and is still pending: not
		/// skippable, not executed and not run outside.
		/// </summary>
		private bool CanStartCurrent(ESRI.ArcGIS.JTX.IJTXJob ipJob)
		{
			if (ipJob == null) return false;

			int nodeId = this.GetCurrentStep();
			if (nodeId <= 0) return false;

            ESRI.ArcGIS.JTX.IJTXWorkflowConfiguration wfConf = (ESRI.ArcGIS.JTX.IJTXWorkflowConfiguration)ipJob;
			ESRI.ArcGIS.JTX.IJTXStep step = wfConf.GetStep(nodeId);

            ESRI.ArcGIS.JTX.IJTXStep2 step2 = step as ESRI.ArcGIS.JTX.IJTXStep2;
            ESRI.ArcGIS.JTX.IJTXStepType pStepType = (ESRI.ArcGIS.JTX.IJTXStepType)step;

            if (step2.HasBeenStarted && !step.CanSkip && !step.HasBeenExecuted && pStepType.ExecutionType != jtxExecutionType.jtxExecuteOutside)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the step ID to act on. It returns 0 when no step is current and -1 when the
		/// choice is ambiguous or an error occurs. While the control is visible, the marked nodes
		/// from MarkCurrentSteps decide; otherwise the engine's current-step list is used.
		/// </summary>
		public int GetCurrentStep()
		{
			try
			{
				if (this.Visible)
				{
					TSDList nodeList = tsWorkflow.selectedGraph.nodeList;
					IEnumerator pEnum = nodeList.GetEnumerator();
					pEnum.Reset();

					int nMarked = 0;
					int nSelected = 0;
					int nodeMarked = 0;
					int nodeSelected = 0;

					while (pEnum.MoveNext())
					{
                        ESRI.ArcGIS.JTX.TomSawyer.TSGraphObject curObj = (ESRI.ArcGIS.JTX.TomSawyer.TSGraphObject)pEnum.Current;

						if (curObj != null && curObj.isNode() && this.IsCurrent(curObj))
						{
							ESRI.ArcGIS.JTX.IJTXStep pStep = (ESRI.ArcGIS.JTX.IJTXStep)((ESRI.ArcGIS.JTX.TomSawyer.TSNode)curObj).userObject;
							if(pStep!=null)
							{
								nodeMarked = pStep.StepID;
								nMarked++;
								if (((ESRI.ArcGIS.JTX.TomSawyer.TSNode)curObj).selected)
								{
									nodeSelected = nodeMarked;
									nSelected ++;
								}
							}
						}
					}

					// With several marked steps, the selection breaks the tie only if exactly one
					// marked node is selected. For example, three marked nodes with one selected
					// return that node's step ID; with two selected the result is -1.
					if (nMarked == 0)
						return 0;
					if (nMarked == 1)
						return nodeMarked;
					//offer option only One selected
					if (nSelected == 1)
						return nodeSelected;

					return -1;
				}
				else
				{
					ESRI.ArcGIS.JTX.IJTXWorkflowExecution pWFExec = GetWFExec();
					int[] pCurrentSteps = pWFExec.GetCurrentSteps();
					if (pCurrentSteps.Length == 0)
						return 0;
					if (pCurrentSteps.Length == 1)
						return pCurrentSteps[0];
					return -1;
				}
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message);
				return -1;
			}
		}

		/// <summary>
		/// Builds the dependency message from the distinct dependent job IDs, in first-seen order.
		/// Dependencies on jobs 12, 15 and 12 give "12, 15". An empty set formats with an empty
		/// list.
		/// </summary>
		private string BuildDependencyMessage(ESRI.ArcGIS.JTX.IJTXJobDependencySet deps)
		{
			List<int> jobIDs = new List<int>();
			string idList = "";
			for (int DepCounter = 0; DepCounter < deps.Count; DepCounter++)
			{
				ESRI.ArcGIS.JTX.IJTXJobDependency dep = deps[DepCounter];
				if(!jobIDs.Contains(dep.DepJobID))
				{
					jobIDs.Add(dep.DepJobID);
					if (idList != "") idList += ", ";
					idList += dep.DepJobID.ToString();
				}
			}

			return string.Format(ESRI.ArcGIS.JTXUI.Properties.Resources.DepMessage, idList);
		}

		/// <summary>
		/// Returns the chosen target, or -9999 when there are no return codes, the dialog is
		/// cancelled or an error occurs. In spawn mode the value returned is a return code, not a
		/// step ID; otherwise it is a next-step ID, or -1 when there is no next step.
		/// </summary>
		int ChooseNextSteps(ESRI.ArcGIS.JTX.IJTXJob pJob, int stepId, bool canSpawn, bool useDefaultValuesOnly)
		{
			try
			{
                ESRI.ArcGIS.JTX.IJTXWorkflowExecution pWFExec = (ESRI.ArcGIS.JTX.IJTXWorkflowExecution)pJob;
                ESRI.ArcGIS.JTX.IJTXWorkflowConfiguration pWFConfig = (ESRI.ArcGIS.JTX.IJTXWorkflowConfiguration)pJob;

				int NextNodeId = -9999;
				tsWorkflow.selectedGraph.deselectAll(null);
	
				System.Array pOptions = pWFConfig.GetReturnCodes(stepId);
				if (pOptions == null) return NextNodeId;
				ChooseNext dlg = new ChooseNext();

				// In spawn mode a single return code is returned without asking. With several
				// codes, each dialog entry lists the names of that code's target steps joined by "
				// + ".
				if (canSpawn)
				{
					IEnumerator returnCodeEnum = pOptions.GetEnumerator();
					if (pOptions.Length==1)
					{
						returnCodeEnum.MoveNext();
						NextNodeId = System.Convert.ToInt32(returnCodeEnum.Current);
						return NextNodeId;
					}
					for (;returnCodeEnum.MoveNext();)
					{
						System.Array targets = pWFConfig.GetNextSteps(stepId,System.Convert.ToInt32(returnCodeEnum.Current));
						IEnumerator targetEnum = targets.GetEnumerator();
						string newPath = "";
						while (targetEnum.MoveNext())
						{
							int nodeId = System.Convert.ToInt32(targetEnum.Current);
							TSNode node = FindNode(nodeId);
							if (newPath != "") newPath += " + ";
							newPath += node.name;
						}
						dlg.OptionList.Items.Add(newPath);
						dlg.OptionList.SelectedIndex = 0;
					}
					dlg.ShowDialog(this);
					if (dlg.SelectedIndex >= 0)
					{
						returnCodeEnum.Reset();
						// Walks the enumerator to the selected entry. Index 2 stops after the
						// third MoveNext, leaving Current on the third return code.
						for (int i=0; returnCodeEnum.MoveNext() && i<dlg.SelectedIndex; i++);
						NextNodeId = System.Convert.ToInt32(returnCodeEnum.Current);
					}
					return NextNodeId;
				}

				// only issue the path options command if useDefaultValuesOnly is false
				System.Array pNextSteps = null;

				// Only return codes equal to this constant add their next steps; all other codes
				// are ignored.
				if (useDefaultValuesOnly)
				{
					// build the basic next step array, based on how the DefaultBehavior 
					// returnCode was configured.  Assuming that the DefaultBehavior
					// return code was still specified.
					List<int> ourNextSteps = new List<int>();
					int[] currentReturnCodes = pWFConfig.GetReturnCodes(stepId);
					for (int i = 0; i < currentReturnCodes.Length; i++)
					{
						if (currentReturnCodes[i] == 52204)
						{
							int[] nextSteps = pWFConfig.GetNextSteps(stepId, currentReturnCodes[i]);
							foreach (int nextStep in nextSteps)
							{
								ourNextSteps.Add(nextStep);
							}
						}
					}
					pNextSteps = ourNextSteps.ToArray();
				}
				else
				{
					// query the engine for all the path options used when status is set.
					pNextSteps = pWFExec.QueryPathOptions(stepId);
				}

				// A single option is taken without showing the dialog. Several options are listed
				// as "Name (ID)", in the same order as the array, so the selected index maps back
				// by position.
				if (pNextSteps.Length == 0)
					return -1;
				IEnumerator stepEnum = pNextSteps.GetEnumerator();
				if (pNextSteps.Length == 1)
				{
					stepEnum.MoveNext();
					NextNodeId = System.Convert.ToInt32(stepEnum.Current);
					return NextNodeId;
				}
				stepEnum.Reset();
				while (stepEnum.MoveNext())
				{
					int nodeId = System.Convert.ToInt32(stepEnum.Current);
					TSNode node = FindNode(nodeId);
					ESRI.ArcGIS.JTX.IJTXStep step = pWFConfig.GetStep(nodeId);
					ESRI.ArcGIS.JTX.IJTXStepType stepType = (ESRI.ArcGIS.JTX.IJTXStepType)step;
					string optionName = stepType.Name;
					optionName += " (" + step.StepID.ToString() + ")";
					dlg.OptionList.Items.Add(optionName);
				}
				dlg.OptionList.SelectedIndex = 0;
				dlg.ShowDialog(this);
				if (dlg.SelectedIndex >= 0)
				{
					stepEnum.Reset();
					for (int i = 0; stepEnum.MoveNext() && i < dlg.SelectedIndex; i++);
					NextNodeId = System.Convert.ToInt32(stepEnum.Current);
				}
				return NextNodeId;
			}
			catch(Exception err)
			{
				MessageBox.Show(err.Message);
				return -9999;
			}
		}

		/// <summary>
		/// Returns true when the arrays have the same length and each value of old_array occurs
		/// somewhere in new_array, regardless of order: [3,5] and [5,3] compare equal.
		/// </summary>
		bool CompareArray(int[] old_array, int[] new_array)
		{
			if (old_array.Length != new_array.Length)
				return false;
			for (int i=0; i<new_array.Length; i++)
			{
				int j;
				for (j=0; j<old_array.Length; j++)
					if (old_array[i] == new_array[j])
						break;
				if (j == old_array.Length)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Edges and other non-node objects are never current. Nodes are matched by graph node ID
		/// against the list filled by MarkCurrentSteps.
		/// </summary>
		bool IsCurrent(ESRI.ArcGIS.JTX.TomSawyer.TSGraphObject curObj)
		{
			if(!curObj.isNode())
				return false;

            if (m_pCurrentNodes.Contains(((TSNode)curObj).ID))
            {
                return true;
            }

            return false;
		}

		private void Message(string str)
		{
			MessageBox.Show(str);
		}

		/// <summary>
		/// Finds the graph node by step ID, not by graph node ID, and skips nodes with no step
		/// attached. Returns null when no node matches.
		/// </summary>
		TSNode FindNode(int nodeId)
		{
			IEnumerator nodeEnum = tsWorkflow.selectedGraph.nodeList.GetEnumerator();
			while (nodeEnum.MoveNext())
			{
				TSNode node = (TSNode)nodeEnum.Current;
				ESRI.ArcGIS.JTX.IJTXStep step = (ESRI.ArcGIS.JTX.IJTXStep)node.userObject;
				if (step != null)
				{
					int curStepId = step.StepID;
					if (curStepId == nodeId)
						return node;
				}
			}
			return null;
		}

		/// <summary>
		/// XmlElement.GetAttribute returns an empty string for a missing attribute, so both a
		/// missing and a non-numeric value yield defaultVal. For example, "abc" gives the default.
		/// </summary>
		private int GetIntElement(XmlElement pElement, string strAttribName, int defaultVal)
		{
			int returnVal = defaultVal;
			string attribVal = pElement.GetAttribute(strAttribName);
			int res;
			if (attribVal != "" && int.TryParse(attribVal,out res))
			{
				returnVal = res;
			}
			return returnVal;
		}

		/// <summary>
		/// A missing or empty attribute falls back to defaultVal; any other text is returned as it
		/// is.
		/// </summary>
		private string GetStringElement(XmlElement pElement, string strAttribName, string defaultVal)
		{
			string returnVal = defaultVal;
			string attribVal = pElement.GetAttribute(strAttribName);
			if ( attribVal != "")
			{
				returnVal = attribVal;
			}
			return returnVal;
		}
	}
}
