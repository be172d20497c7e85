/*
 * Backs a workflow panel control: it keeps the step-type library tree and its search filter,
 * answers the job-panel interface with fixed captions, an icon and false edit flags, and loads
 * jobs through m_jobCache. It also writes the tsWorkflow diagram as XML to the database and checks
 * the diagram against the workflow configuration. CompareWorkflow rebuilds m_tsList from the
 * diagram and m_imList from the configuration. RemoveUnmatchedStepsAndPaths reads those lists, so
 * it relies on a prior CompareWorkflow call. It then deletes from each side what the other lacks,
 * leaving the steps and paths common to both. GetWFConfig chooses which object supplies the
 * configuration.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using Infragistics.Win.UltraWinDock;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.Utilities;
using ESRI.ArcGIS.JTX.TomSawyer;
using ESRI.ArcGIS.JTX.AxTomSawyer;
using ESRI.ArcGIS.JTX.TomSawyer.ExtFactoryEx;
using ESRI.ArcGIS.JTXUI.Forms;
using ESRI.ArcGIS.JTXUI.Properties;

namespace ESRI.ArcGIS.JTXUI
{
	public partial class subpanelWorkflow : System.Windows.Forms.UserControl, IJTXJobPanel, IJTXWorkflowExecutionCaller, IJTXWorkflowPanel
	{
		/// <summary>
		/// Finds the clicked node from the menu tags, opens the step type dialog, and files any new
		/// step type under the folder and node list that match its execution type.
		/// </summary>
		private void menuAddStepType_Click(object sender, EventArgs e)
		{
			frmStepType dlg;

			// -----------------------------------------------------
			// tag of first menu item is the executable folder node
			// tag of second menu item is the selected node
			// a null tag indicates that the node is a tree folder
			// -----------------------------------------------------
			TreeNode pSelectedNode = contextMenuStepType.MenuItems[0].Tag != null ?
				(TreeNode)contextMenuStepType.MenuItems[0].Tag : (TreeNode)contextMenuStepType.MenuItems[1].Tag;

			// Stays null when the selected node is itself a top-level folder.
			TreeNode pFolderNode = null;

			jtxExecutionType execType;
			if (pSelectedNode != null)
			{
				pFolderNode = pSelectedNode.Parent;

				// A folder's tag holds its execution type, so a child node takes the type from its
				// parent folder and a top-level node uses its own tag. The dialog then opens
				// preset to that type.
				execType = pFolderNode != null ?
					(jtxExecutionType)pFolderNode.Tag : (jtxExecutionType)pSelectedNode.Tag;

				dlg = new frmStepType(m_pDatabase, execType);
			}
			else
			{
				// Without a selected node the dialog opens with no preset execution type.
				dlg = new frmStepType(m_pDatabase);
			}

			// The 'as' cast gives null when the dialog returns nothing usable, and then the tree
			// is left unchanged.
			IJTXStepType2 pStepType2 = dlg.AddStepType(this) as IJTXStepType2;
			if (pStepType2 != null)
			{
				TreeNode pNewParentNode = null;
				ArrayList pNewParentNodeArrayList = null;

				// -----------------------------------
				// check whether to add to programmer's library or not
				// -----------------------------------
				if (pStepType2.ExecutionType == jtxExecutionType.jtxExecutionTypeExecutableAction)
				{
					pNewParentNode = m_pExecutableFolderNode;
					pNewParentNodeArrayList = m_pExecutableNodes;
				}
				else if (pStepType2.ExecutionType == jtxExecutionType.jtxExecutionTypeProgrammatic)
				{
					pNewParentNode = m_pProgramFolderNode;
					pNewParentNodeArrayList = m_pProgramNodes;
				}
				else if (pStepType2.ExecutionType == jtxExecutionType.jtxExecutionTypeProcedural)
				{
					pNewParentNode = m_pProceduralFolderNode;
					pNewParentNodeArrayList = m_pProceduralNodes;
				}
				else if (pStepType2.ExecutionType == jtxExecutionType.jtxExecutionTypeQuestion)
				{
					pNewParentNode = m_pQuestionFolderNode;
					pNewParentNodeArrayList = m_pQuestionNodes;
				}
				else if (pStepType2.ExecutionType == jtxExecutionType.jtxExecutionTypeFile ||
						 pStepType2.ExecutionType == jtxExecutionType.jtxExecutionTypeURL )
				{
					pNewParentNode = m_pFileURLFolderNode;
					pNewParentNodeArrayList = m_pFileURLNodes;
				}

				// The new node is added both to its folder in the tree and to the matching node
				// list, which keeps the two in step.
				TreeNode newStep = pNewParentNode.Nodes.Add(pStepType2.Name);
				pNewParentNodeArrayList.Add(newStep);
				// The node tag holds the step type ID, which menuEditStepType_Click and the double-click
				// handler cast back to int.
				newStep.Tag = pStepType2.ID;
				newStep.ImageIndex = 20;
				newStep.SelectedImageIndex = 20;
				// Marks the step library as changed.
				m_bChangedSteps = true;
			}
		}
		// wrap text into lines shorter than max length
		string Wrap(string text, int maxLength)
		{
			// Splitting on single spaces turns runs of spaces into empty words, which the loop
			// skips. Example: Wrap("aa bb cc", 6): "aa" starts the line (total 2), "bb" gives
			// 2+2+1=5<6 so the line is "aa bb" (total 5), "cc" gives 8, not under 6, so "aa bb\n"
			// is emitted and the result is "aa bb\ncc".
			String[] words = text.Split(' ');
			int totalLength = 0;

			String oneLineText = "";

			// Words from one that starts with "<" up to one that contains ">" are joined onto the
			// current line without adding to totalLength, so such a group never forces a line
			// break.
			bool bInTag = false;
			String wrappedText = "";

			foreach (string word in words)
			{
				if (word.Length <= 0)
					continue;
				
				// will not wrap the words surrounded by <>
				if (word.Substring(0, 1) == "<")
					bInTag = true;
				
				if (bInTag) 
				{
					// A tag word that follows a line ending in "." is joined with no space.
					if (oneLineText.EndsWith("."))
						oneLineText += word;
					else 
						oneLineText +=  " " + word;

					if (word.IndexOf(">") > -1) // search "<" and ">" in a single line 
						bInTag = false;
					continue;
				}

				// A first word as long as a line starts the first line, so no empty line comes first.
				if (oneLineText == "" || totalLength + word.Length + 1 < maxLength)
				{
					if (oneLineText == "")
					{
						oneLineText += word;
						totalLength += word.Length;
					}
					else 
					{
						oneLineText += " " + word;
						totalLength += word.Length + 1;
					}
				}
				else
				{
					// Lines are joined by "\n", and the last line gets no trailing newline.
					wrappedText += oneLineText + "\n";
					oneLineText = word;
					totalLength = word.Length;
				}
			}

			// These are conditions that the last part of label has not added to line array list.
			// This part should be placed in the last of the wrap() logic.
			if (oneLineText != "") 
			{
				wrappedText += oneLineText;
			}

			return wrappedText;
		}

		/// <summary>
		/// Only the second menu item's tag is read here; a null tag means no step node was clicked.
		/// </summary>
		private void menuEditStepType_Click(object sender, EventArgs e)
		{
			TreeNode pSelectedNode = (TreeNode)contextMenuStepType.MenuItems[1].Tag;
			if (pSelectedNode == null)
				return;

			IJTXStepType pStepType = ((IJTXConfigurationEdit)m_pDatabase.ConfigurationManager).GetStepTypeByID((int)pSelectedNode.Tag);
			// The ID in the tag may no longer exist in the configuration, so the user gets an
			// error instead of the dialog.
			if (pStepType == null) {
				MessageBox.Show(Properties.Resources.MissingStepType, 
								Properties.Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// The node shows the name read after the dialog closes, so a rename appears in the
			// tree.
			pSelectedNode.Text = this.EditSelectedStepType(pStepType);
		}

		/// <summary>
		/// m_bChangedSteps is set whatever the dialog did, because the result of EditStepType is
		/// not checked.
		/// </summary>
		private string EditSelectedStepType(IJTXStepType pStepType)
		{
			frmStepType dlg = new frmStepType(m_pDatabase);
			dlg.StepType = pStepType;
			dlg.EditStepType(this);
			m_bChangedSteps = true;

			return pStepType.Name;
		}

		/// <summary>
		/// Top-level nodes are folders whose tags hold execution types; only child nodes hold step
		/// type IDs.
		/// </summary>
		private void treeViewStepTypes_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			// don't edit a folder.
			if (e.Node.Parent == null)
				return;

			IJTXStepType pStepType = ((IJTXConfigurationEdit)m_pDatabase.ConfigurationManager).GetStepTypeByID((int)e.Node.Tag);
			// Unlike the menu edit, a missing step type is ignored here without a message.
			if (pStepType == null)
				return;

			e.Node.Text = EditSelectedStepType(pStepType);
		}

		private void txtSearch_TextChanged(object sender, EventArgs e)
		{
			// The placeholder text counts as an empty filter, so the full tree is rebuilt.
			string strFilter = txtSearch.Text;

			if (txtSearch.Text == Properties.Resources.EnterFilter)
				strFilter = "";

			AddNodesToTree(strFilter);
		}

		/// <summary>
		/// Leave and Enter swap the placeholder in and out, so typed text is never confused with
		/// it.
		/// </summary>
		private void txtSearch_Leave(object sender, EventArgs e)
		{
			if (txtSearch.Text == "")
				txtSearch.Text = Properties.Resources.EnterFilter;
		}

		private void txtSearch_Enter(object sender, EventArgs e)
		{
			if (txtSearch.Text == Properties.Resources.EnterFilter)
				txtSearch.Text = "";
		}

		/// <summary>
		/// Order of preference is the cached job, then the job type, then the workflow; null when
		/// none is set.
		/// </summary>
		private IJTXWorkflowConfiguration GetWFConfig()
		{
			if (m_jobCache.IsJobCached)
				return (IJTXWorkflowConfiguration)m_jobCache.CachedJob;
			else if (m_pJobType != null)
				return (IJTXWorkflowConfiguration)m_pJobType;
			else if (m_pWorkflow != null)
				return (IJTXWorkflowConfiguration)m_pWorkflow;
			return null;
		}

		private IJTXWorkflowExecution GetWFExec()
		{
			// Only a cached job can execute, so the job type and workflow sources give null here.
			if (m_jobCache.IsJobCached)
				return (IJTXWorkflowExecution)m_jobCache.CachedJob;
			else
				return null;
		}

		/// <summary>
		/// Lightens an RGB colour packed as 0xRRGGBB by adding half of (255 minus the channel
		/// average) to each channel. Example: 0x204060 gives r=32, g=64, b=96, average 64, x=95, so
		/// the result is 0x7F9FBF. Bits above 24 are masked off.
		/// </summary>
		private int FadeColor(int currentColor)
		{
			int colorRed = (currentColor & 0xff0000) >> 16;
			int colorGreen = (currentColor & 0x00ff00) >> 8;
			int colorBlue = (currentColor & 0x0000ff);

			int average = (colorRed + colorGreen + colorBlue) / 3;
			int x = (255 - average) / 2;
			// Channels above the average could pass 255, so each is clamped. Example: pure red
			// (255,0,0) has average 85 and x=85, and red stays at 255.
			colorRed = Math.Min(255, colorRed + x);
			colorGreen = Math.Min(255, colorGreen + x);
			colorBlue = Math.Min(255, colorBlue + x);

			int newColor = (colorRed << 16) + (colorGreen << 8) + colorBlue;
			return newColor;
		}
		
		public string Caption
		{
			get {
				return ESRI.ArcGIS.JTXUI.Properties.Resources.DefaultWorkflowCaption;
			}
		}

		public string Title
		{
			get {
				return ESRI.ArcGIS.JTXUI.Properties.Resources.DefaultWorkflowTitle;
			}
		}
		public IJTXDatabase Database
		{
			get {
				return m_pDatabase;
			}
		}
		public string Tooltip
		{
			get {
				return ESRI.ArcGIS.JTXUI.Properties.Resources.DefaultWorkflowTitle;
			}
		}
		/// <summary>
		/// Each read sets white transparent on the resource bitmap; null is returned if the
		/// resource is missing.
		/// </summary>
		public System.Drawing.Image Icon
		{
			get {
				Bitmap iconBitmap = Resources.workflow;
				if (iconBitmap != null) {	
					iconBitmap.MakeTransparent(System.Drawing.Color.White);
					return iconBitmap;
				}
				return null;
			}
		}
		/// <summary>
		/// The panel reports no dirty, undo, redo or save state, and Save, Undo and Redo do
		/// nothing.
		/// </summary>
		public bool IsDirty
		{
			get {
				return false;
			}
		}

		public bool CanUndo
		{
			get {
				return false;
			}
		}

		public bool CanRedo
		{
			get {
				return false;
			}
		}

		public bool CanSave
		{
			get {
				return false;
			}
		}

		/// <summary>
		/// The database is taken from the application again on every call before the job is loaded.
		/// A null job disables and clears the panel.
		/// </summary>
		public void SetJob(IJTXJob ipJob)
		{
			m_pDatabase = m_pApplication.CurrentDatabase;

			if (ipJob != null) {
				this.m_jobCache.CachedJob = ipJob;
				RefreshJob();
				// Runs after RefreshJob so the toolbar names match the job now cached.
				UpdateCurrentStepsForToolbar(ipJob);
			}
			else
				ResetPanel();
		}

        /// <summary>
        /// Collects the names of the job's current steps for the toolbar, skipping IDs of zero or
        /// less and IDs the configuration cannot resolve.
        /// </summary>
        private void UpdateCurrentStepsForToolbar(IJTXJob ipJob)
        {
            // ---------------------------------
            // update current steps
            // ---------------------------------
            IJTXWorkflowExecution2 pWFExec2 = ipJob as IJTXWorkflowExecution2;
            IJTXWorkflowConfiguration pWFConfig = ipJob as IJTXWorkflowConfiguration;
            Array CurSteps = pWFExec2.GetCurrentSteps();

            // Cleared first so names from the previous job do not carry over.
            m_pCurrentStepNames.Clear();
            if (CurSteps != null && CurSteps.Length > 0)
            {
                foreach (int n in CurSteps)
                {
                    if (n > 0)
                    {
                        IJTXStep pStep = pWFConfig.GetStep(n);
                        if (pStep != null)
                        {
                            m_pCurrentStepNames.Add(((IJTXStepType)pStep).Name);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Leaves the panel disabled with no cached job, an empty diagram and m_iInitializedJob at
        /// zero.
        /// </summary>
        private void ResetPanel()
		{
			Enabled = false;
			m_jobCache.CachedJob = null;
			ClearLayout();
			m_iInitializedJob = 0;
		}

		/// <summary>
		/// Any list of jobs, empty or not, resets the panel; it shows only one job at a time.
		/// </summary>
		public void SetJobs(List<IJTXJob> jobs)
		{
			ResetPanel();
		}

		/// <summary>
		/// When visible, the cached job is loaded into the diagram and the panel enabled. When
		/// hidden, only the four capability flags are computed from the cached job.
		/// </summary>
		public void RefreshJob()
		{
			try {
				if (this.Visible) {
					if (!this.tsWorkflow.Visible) {
						tsWorkflow.Dock = System.Windows.Forms.DockStyle.None;
						tsWorkflow.Visible = true;
						tsWorkflow.Dock = System.Windows.Forms.DockStyle.Fill;
					}
					m_jobCache.LoadCachedJob();
					Enabled = true;
				} else {
					m_bCanExecuteCurrent = CanExecuteCurrent(m_jobCache.CachedJob);
					m_bCanAutoRunCurrent = CanAutoRunCurrent(m_jobCache.CachedJob);
					m_bCanCheckCurrent = CanCheckCurrent(m_jobCache.CachedJob);
					m_bCanStartCurrent = CanStartCurrent(m_jobCache.CachedJob);
				}
			}
			catch (Exception) {
				// The panel is disabled before rethrowing, so a failed load leaves no active stale
				// diagram and the caller still gets the exception.
				Enabled = false;
				throw;
			}
		}
		public void Save()
		{
		}
		public void Undo()
		{
		}

		public void Redo()
		{
		}
		/// <summary>
		/// Handlers are stored in the private delegate fields, which the panel invokes to raise
		/// these events.
		/// </summary>
		public event OnJobUpdatedEventHandler OnJobUpdated
		{
			add { m_onJobUpdated += value; }
			remove { m_onJobUpdated -= value; }
		}
		public event OnJobInvalidatedEventHandler OnJobInvalidated
		{
			add { m_onJobInvalidated += value; }
			remove { m_onJobInvalidated -= value; }
		}


		#region Save and Load Layout (Image), Configuration (Model)
		/// <summary>
		/// The model is saved before the layout, and the dirty flag is cleared only if the model
		/// save does not throw and the layout is saved.
		/// </summary>
		internal void SaveLayoutAndModel()
		{
			IJTXWorkflowConfiguration pCfg = GetWFConfig();
			
			pCfg.SaveModel();
			if (SaveLayout())
				WorkflowDirty = false;

		}

		/// <summary>
		/// Writes the whole diagram as XML into the database: steps and annotations with size,
		/// colours and position, then edges with their bend points and return-value conditions. Any
		/// exception is shown in a message box and is not rethrown; false tells the layout was not saved.
		/// </summary>
		internal bool SaveLayout()
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				XmlNode root = null;
				// The XML has a Workflow root with Steps and Annotations children, plus a Paths
				// child when edges exist.
				TSDList nList = tsWorkflow.selectedGraph.nodeList;

				if (nList.length > 0)
				{
					doc.LoadXml("<Workflow></Workflow>");
					root = doc.DocumentElement;
					XmlElement stepList  = doc.CreateElement("Steps");
					XmlElement textList  = doc.CreateElement("Annotations");
					root.AppendChild(stepList);
					root.AppendChild(textList);

					System.Collections.IEnumerator nodeEnum = nList.GetEnumerator();
					while (nodeEnum.MoveNext())
					{
						TSNode node = (TSNode)nodeEnum.Current;
						// Nodes whose userField is m_textNode are annotations with no step, so
						// they are written without StepId or type.
						if (node.userField == m_textNode)
						{
							XmlElement text = doc.CreateElement("Annotation");
							text.SetAttribute("Width", node.width.ToString());
							text.SetAttribute("Height", node.height.ToString());

							text.SetAttribute("Label", node.name);
							// Colours are looked up by the diagram element's ID, for nodes and
							// edges alike.
							ElementColorInfo infoColors = m_elementColors[node.ID];
							text.SetAttribute("Color", infoColors.FillColor.ToString());
							text.SetAttribute("OutlineColor", infoColors.OutlineColor.ToString());
							text.SetAttribute("LabelColor", infoColors.LabelColor.ToString());

							textList.AppendChild(text);

							XmlElement coord = doc.CreateElement("Coordinates");
							coord.SetAttribute("X", node.x.ToString());
							coord.SetAttribute("Y", node.y.ToString());
							text.AppendChild(coord);
							continue;
						}

						XmlElement step = doc.CreateElement("Step");
						IJTXStep pStep = (IJTXStep)node.userObject;
						// A non-annotation node with no step object is left out of the XML.
						if (pStep != null)
						{
							step.SetAttribute("StepId", pStep.StepID.ToString()); 

							// Only text before the first newline is saved, e.g. "Check data\nmore"
							// is saved with Label "Check data".
							int idx = node.name.IndexOf("\n");
							string strName = "";
							if (idx >= 0)
							{
								strName = node.name.Substring(0, idx);
							}
							else
								strName =  node.name;
							
							step.SetAttribute("Label", strName);
							step.SetAttribute("Width", node.width.ToString());
							step.SetAttribute("Height", node.height.ToString());
							ElementColorInfo infoColors = m_elementColors[node.ID];
							step.SetAttribute("Color", infoColors.FillColor.ToString());
							step.SetAttribute("OutlineColor", infoColors.OutlineColor.ToString());
							step.SetAttribute("LabelColor", infoColors.LabelColor.ToString());
							// Shape and execution type are written as the integer values of their
							// enums.
							step.SetAttribute("Shape", ((int)((IJTXStepType2)pStep).IndicatorShape).ToString());

							if (node.userObject != null)
								step.SetAttribute("StepType", ((int)((IJTXStepType)pStep).ExecutionType).ToString());

							stepList.AppendChild(step);

							XmlElement coord = doc.CreateElement("Coordinates");
							coord.SetAttribute("X", node.x.ToString());
							coord.SetAttribute("Y", node.y.ToString());
							step.AppendChild(coord);
						}
					}
				}

				TSDList pathList = tsWorkflow.selectedGraph.edgeList;
				if (pathList.length > 0)
				{
					XmlElement UIpathList = doc.CreateElement("Paths");
					root.AppendChild(UIpathList); 

					System.Collections.IEnumerator edgeEnum = pathList.GetEnumerator();
					while (edgeEnum.MoveNext())
					{
						TSEdge path = (TSEdge)edgeEnum.Current;

						XmlElement UIpath = doc.CreateElement("Path");

						IJTXStep pSrcStep = (IJTXStep)path.sourceNode.userObject;
						IJTXStep pTgtStep = (IJTXStep)path.targetNode.userObject;
						UIpath.SetAttribute("SrcId", pSrcStep.StepID.ToString());
						UIpath.SetAttribute("DesId", pTgtStep.StepID.ToString());
						ElementColorInfo infoColors = m_elementColors[path.ID]; 
						UIpath.SetAttribute("LineColor", infoColors.OutlineColor.ToString());
						UIpath.SetAttribute("LabelColor", infoColors.LabelColor.ToString());

						if (path.labelList != null)
						{
							System.Collections.IEnumerator labelEnum = path.labelList.GetEnumerator();
							// NumLabels records the full label count, but only the first label's
							// text and position are saved.
							UIpath.SetAttribute("NumLabels", path.labelList.length.ToString());
							if (labelEnum.MoveNext())
							{
								UIpath.SetAttribute("Label", ((TSEdgeLabel)labelEnum.Current).name);
								UIpath.SetAttribute("LabelX", ((TSEdgeLabel)labelEnum.Current).x.ToString());
								UIpath.SetAttribute("LabelY", ((TSEdgeLabel)labelEnum.Current).y.ToString());
							}
						}

						// Each point from buildPathNodeList becomes a Coordinates child, in path
						// order.
						TSDList pnList = path.buildPathNodeList();
						System.Collections.IEnumerator bendEnum = pnList.GetEnumerator();
						while(bendEnum.MoveNext()) 
						{
							XmlElement coord = doc.CreateElement("Coordinates");
							coord.SetAttribute("X", ((TSPNode)bendEnum.Current).x.ToString());
							coord.SetAttribute("Y", ((TSPNode)bendEnum.Current).y.ToString());
							UIpath.AppendChild(coord);
						}

						Path pPath = (Path)path.userObject;
						XmlElement obj = doc.CreateElement("Path_Object");
						obj.SetAttribute("Default", pPath.Default.ToString());
						// Return values are written only for non-default paths. Example: values
						// {1,3} give NumRetVals="2", RetVal0="1", RetVal1="3".
						if (!pPath.Default)
						{
							int[] retVals = pPath.GetValues();
							obj.SetAttribute("NumRetVals", retVals.Length.ToString());
							for (int i=0; i< retVals.Length; i++)
							{
								obj.SetAttribute("RetVal" + i.ToString(), retVals[i].ToString());
							}
						}
						UIpath.AppendChild(obj);
						UIpathList.AppendChild(UIpath);
					}
				}

				// save blob to database
				bool bSaved = this.SaveBlobToDB(doc.OuterXml);
				// A failed database write is reported to the user and returned as false.
				if (!bSaved)
					this.Message(Properties.Resources.ErrorSaveLayout);
				return bSaved;
			}
			catch (Exception x)
			{
				MessageBox.Show( x.Message );
				return false;
			}
		}

		/// <summary>
		/// Returns false when no comparison can be made (a diagram element without a step, or no
		/// configuration). Otherwise it returns true, and bCompareResult is true only when both
		/// sides hold the same steps and the same paths. Example: diagram and configuration both
		/// hold steps 1 and 2 with path 1→2, so the result is true; if the configuration also has
		/// 2→1, step 2 has paths on one side only and the result is false.
		/// </summary>
		private bool CompareWorkflow(out bool bCompareResult)
		{
			bCompareResult = false;

			if (m_tsList != null)
			{
				m_tsList.Clear();
				m_tsList = null;
			}
			if (m_imList != null)
			{
				m_imList.Clear();
				m_imList = null;
			}

			// The lists are rebuilt on every call and kept as fields for
			// RemoveUnmatchedStepsAndPaths.
			m_tsList = new List<WorkflowStep>();
			m_imList = new List<WorkflowStep>();

			try
			{
				// get list of steps from ts
				TSDList tsNList = tsWorkflow.selectedGraph.nodeList;
				if (tsNList != null && tsNList.length > 0)
				{
					System.Collections.IEnumerator nodeEnum = tsNList.GetEnumerator();
					while (nodeEnum.MoveNext())
					{
						TSNode node = (TSNode)nodeEnum.Current;
						// Annotations are not steps, so they take no part in the comparison.
						if (node.userField == m_textNode)
							continue;

						IJTXStep pStep = (IJTXStep)node.userObject;
						if (pStep == null)
							return false;

						if (m_tsList == null )
							m_tsList = new List<WorkflowStep>();

						WorkflowStep step = new WorkflowStep();
						step.iStepID = pStep.StepID;
						step.iStepTypeID = pStep.StepTypeID;
						step.nextSteps = null;
						step.userObject = node;
						m_tsList.Add(step);
					} // while
				} // if
				
				// get list of paths from ts
				TSDList tsPList = tsWorkflow.selectedGraph.edgeList;
				if (tsPList != null && tsPList.length > 0)
				{
					System.Collections.IEnumerator edgeEnum = tsPList.GetEnumerator();
					while (edgeEnum.MoveNext())
					{
						TSEdge edge = (TSEdge)edgeEnum.Current;
						IJTXStep pSrcStep = (IJTXStep)edge.sourceNode.userObject;
						IJTXStep pTgtStep = (IJTXStep)edge.targetNode.userObject;
						if (pSrcStep == null || pTgtStep == null || m_tsList == null)
							return false;

						// Each edge is attached as a WorkflowPath to the diagram step whose ID
						// matches the edge's source step.
						foreach (WorkflowStep pWorkflowStep in m_tsList)
						{
							if (pWorkflowStep.iStepID == pSrcStep.StepID)
							{
								WorkflowPath path = new WorkflowPath();
								path.fromStepID = pSrcStep.StepID;
								path.toStepID = pTgtStep.StepID;
								path.userObject = edge;

								if (pWorkflowStep.nextSteps == null)
									pWorkflowStep.nextSteps = new List<WorkflowPath>();
								pWorkflowStep.nextSteps.Add(path);
							}
						}
					}
				}

				// get list of steps from workflow
				IJTXWorkflowConfiguration pConfig = GetWFConfig();
				if (pConfig == null)
					return false;

				int[] xSteps = pConfig.GetAllSteps();
				if (xSteps == null || xSteps.Length == 0)
					return true; // if both sides are empty, job is changed TO BE EMPTY

				for (int i = 0; i < xSteps.Length; i++)
				{
					WorkflowStep step = new WorkflowStep();
					step.iStepID = xSteps[i];

					// get next paths
					int[] xNextSteps = pConfig.GetAllNextSteps(xSteps[i]);
					if (xNextSteps == null || xNextSteps.Length == 0)
					{
						step.nextSteps = null;
					}
					else
					{
						step.nextSteps = new List<WorkflowPath>();
						for (int j = 0; j < xNextSteps.Length; j++)
						{
							WorkflowPath path = new WorkflowPath();
							path.fromStepID = xSteps[i];
							path.toStepID = xNextSteps[j];
							if (!step.nextSteps.Contains(path))
								step.nextSteps.Add(path);
						}
					}
					m_imList.Add(step);
				}

				// 1a. compare steps list between workflow and ts
				if (m_tsList.Count != m_imList.Count)
					return true;

				// 1b. compare items of chart
				for (int i = 0; i < m_tsList.Count; i++)
				{
					WorkflowStep tsStep = m_tsList[i];
					WorkflowStep imStep = WorkflowStep.FindStep(m_imList, tsStep);
					if (imStep == null)
						return true;

					// No paths on both sides counts as a match; paths on only one side is a
					// difference.
					if (tsStep.nextSteps != null || imStep.nextSteps != null)
					{
						if (tsStep.nextSteps == null ||  imStep.nextSteps == null)
							return true;

						if (tsStep.nextSteps.Count != imStep.nextSteps.Count)
							return true;

                        // If they're not the same size, return true.

						// this check doesn't take multiple going to the same step into account.
						// may or may not be an issue.
						for (int j = 0; j < tsStep.nextSteps.Count; j++)
						{
							WorkflowPath tsPath = tsStep.nextSteps[j];
							WorkflowPath imPath = WorkflowPath.FindPath(imStep.nextSteps, tsPath);
							if (imPath == null)
								return true;
						}
					}
				}

				//2a. compare paths list between workflow and ts
				for (int i = 0; i < m_imList.Count; i++)
				{
					WorkflowStep imStep = m_imList[i];
					WorkflowStep tsStep = WorkflowStep.FindStep(m_tsList, imStep);
					if (tsStep == null)
						return true;

					if (imStep.nextSteps != null || tsStep.nextSteps != null)
					{
						if (tsStep.nextSteps == null || imStep.nextSteps == null)
							return true;

						if (imStep.nextSteps.Count != tsStep.nextSteps.Count)
							return true;

						for (int j = 0; j < imStep.nextSteps.Count; j++)
						{
							WorkflowPath imPath = imStep.nextSteps[j];
							WorkflowPath tsPath = WorkflowPath.FindPath(tsStep.nextSteps, imPath);
							if (tsPath == null)
								return true;
						}
					}
				}
			}
			catch (Exception x)
			{
				// An error is shown and reported as true with bCompareResult false, so callers
				// treat it as a difference.
				MessageBox.Show(string.Format(Resources.WorkflowPanelCompareError, x.Message),
								Resources.Error);
				return true;
			}

			bCompareResult = true;
			return true;
		}

		private bool RemoveUnmatchedStepsAndPaths()
		{
			IJTXWorkflowExecution pWFExec = GetWFExec();
			IJTXWorkflowConfiguration pWFCfg = GetWFConfig();

			// A job that is ready to work is left untouched and false is returned.
			if (pWFExec != null && pWFExec.readyToWork == true)
				return false;

			// check whether the value of job was removed or not, if so clear all steps
			if (this.m_imList == null || this.m_tsList == null || this.m_imList.Count == 0 || this.m_tsList.Count == 0)
			{
				ClearLayout();
				pWFCfg.Clear();
				return true;
			}

			// 1. remove any ts steps that are not in workflow
			for (int i = 0; i < this.m_tsList.Count; i++)
			{
				WorkflowStep tsStep = m_tsList[i];
				WorkflowStep imStep = WorkflowStep.FindStep(m_imList, tsStep);
				if (imStep == null)
				{
					// A diagram step missing from the configuration is removed with its outgoing
					// edges. A failed removal stops the pass and returns false, keeping the
					// removals already made.
					bool bRemove = tsWorkflow.selectedGraph.removeNode((TSNode)tsStep.userObject);
					if (!bRemove)
						return false;

					if (tsStep.nextSteps != null)
					{
						for (int j = 0; j < tsStep.nextSteps.Count; j++)
						{
							bRemove = tsWorkflow.selectedGraph.removeEdge((TSEdge)tsStep.nextSteps[j].userObject);
							if (!bRemove)
								return false;
						}
					}
				}
				else 
				{
					if (tsStep.nextSteps != null)
					{
						for (int j = 0; j < tsStep.nextSteps.Count; j++)
						{
							WorkflowPath tsPath = tsStep.nextSteps[j];
							// For a step on both sides, diagram edges the configuration lacks are
							// removed; the result of removeEdge is not checked here.
							WorkflowPath imPath = WorkflowPath.FindPath(imStep.nextSteps, tsPath);
							if (imPath == null)
							{
								tsWorkflow.selectedGraph.removeEdge((TSEdge)tsPath.userObject);
							}
						}
					}
				}
			} // for

			// 2. remove any workflow steps that are not in ts steps
			for (int i = 0;i <m_imList.Count; i++)
			{
				WorkflowStep imStep = m_imList[i];
				WorkflowStep tsStep = WorkflowStep.FindStep(this.m_tsList, imStep);
				if (tsStep == null)
				{
					// Configuration steps missing from the diagram are removed, and for steps on
					// both sides so are configuration paths missing from the diagram.
					pWFCfg.RemoveStep(imStep.iStepID);
				}
				else
				{
					if (imStep.nextSteps != null)
					{
						for (int j = 0; j < imStep.nextSteps.Count; j++)
						{
							WorkflowPath imPath = imStep.nextSteps[j];
							WorkflowPath tsPath = WorkflowPath.FindPath(tsStep.nextSteps, imPath);
							if (tsPath == null)
								pWFCfg.RemovePath(imPath.fromStepID, imPath.toStepID);
						} // for
					} // if
				} // else of if
			} // for
			return true;
		}
		#endregion
	}
}
