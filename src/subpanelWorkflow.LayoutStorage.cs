/*
 * Restores and stores the drawn layout of a workflow diagram. LoadLayout reads an XML string
 * through GetStringFromBlob, clears the graph control and rebuilds it in three kinds of element:
 * step nodes, path edges with their bends and return-code labels, and free-text annotation nodes.
 * As it builds each element, it records that element's colors in m_elementColors under its graph
 * ID. GetStringFromBlob and SaveBlobToDB choose their table row by the same keys: the cached job's
 * ID in the job blob table, otherwise a workflow ID in the job type blob table. The remaining
 * handlers prompt to save, set the current step from a context menu, and drag step types out of
 * the tree view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Xml;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTXUI.Properties;
using ESRI.ArcGIS.JTX.TomSawyer;
using ESRI.ArcGIS.JTX.TomSawyer.ExtFactoryEx;
using Constants = ESRI.ArcGIS.JTX.Utilities.Constants;
using ESRI.ArcGIS.JTX.Utilities;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.JTX.AxTomSawyer;

namespace ESRI.ArcGIS.JTXUI
{

	/// <summary>
	/// Displays a workflow. The workflow may be associated with a jobtype
	/// or a job.
	/// </summary>
	public partial class subpanelWorkflow : System.Windows.Forms.UserControl, IJTXJobPanel, IJTXWorkflowExecutionCaller, IJTXWorkflowPanel
	{
		/// <summary>
		/// Rebuilds the graph from the stored XML. The document's top-level nodes are walked, and
		/// their Steps, Paths and Annotations children are handled in document order. Paths look up
		/// their end nodes by step ID with FindNode, so a Steps section placed after a Paths
		/// section would not yet have its nodes when the edges are created.
		/// </summary>
		private void LoadLayout()
		{
            try
            {
                m_pDatabase.LogMessage(jtxLogLevel.jtxLogLevelEntrance, 1000, "LoadLayout");
			    // The flag stays true for the whole load and is reset in the finally block,
			    // including after the early returns and after exceptions.
			    m_bLoadingLayout = true;
			    // The old graph is removed first, so a missing or empty stored layout leaves an
			    // empty diagram rather than the previous one.
			    ClearLayout();

			    XmlDocument pDoc = new XmlDocument();
			    // Get string from DB
			    String sRes = GetStringFromBlob();
			    // GetStringFromBlob also returns an empty string after it has already shown a
			    // database error, so both cases end the load here.
			    if (sRes == "")
			    {
				    return;
			    }

			    pDoc.LoadXml(sRes);
			    IJTXWorkflowConfiguration pWF = GetWFConfig();
			    IJTXWorkflowExecution pWFE = GetWFExec();

			    //First loop - visit first level nodes: Steps, Paths, Annotations
			    XmlNodeList allocWFNodes = pDoc.ChildNodes;
			    System.Collections.IEnumerator e = allocWFNodes.GetEnumerator();
			    while(e.MoveNext())
			    {
				    System.Xml.XmlNode node = (System.Xml.XmlNode) e.Current;
				
				    if(node.HasChildNodes)
				    {
					    System.Collections.IEnumerator e1 = node.ChildNodes.GetEnumerator();
					    while(e1.MoveNext())
					    {
						    System.Xml.XmlNode child = (System.Xml.XmlNode)e1.Current;
						    if(child.Name == "Steps" && child.HasChildNodes)
						    {
							    System.Collections.IEnumerator child_enum = child.ChildNodes.GetEnumerator();
							    while(child_enum.MoveNext())
							    {
								    if(((System.Xml.XmlNode)child_enum.Current).Name == "Step")
								    {
									    System.Xml.XmlElement step_node = (System.Xml.XmlElement)child_enum.Current;
									    int iStepType = GetIntElement(step_node, "StepType");

                                        // The new shape view is made the factory's default before
                                        // the add command runs, so the created node uses it; that
                                        // is why the cast of pNewNode.view below succeeds.
                                        TSAddNodeCmd pCommand = (TSAddNodeCmd) tsWorkflow.factory.newCommand("TSAddNodeCmd");
									    TSEShapeView pView = (TSEShapeView) tsWorkflow.factory.newNodeView("TomSawyer.DefaultExtFactory#TSEShapeView");
									    tsWorkflow.factory.defaultNodeView = pView;

									    // A step without a StepId becomes -1, which goes into the
									    // GetStep lookup and its error handling below.
									    int iStepID = GetIntElement(step_node, "StepId", -1);
									    int iColor = GetIntElement(step_node, "Color", NodeColor);
									    int iBorderColor = GetIntElement(step_node, "OutlineColor", StepOutlineColor);
									    int iTextColor = GetIntElement(step_node, "LabelColor", StepOutlineColor);
									    IJTXStep pStep = null;
									    try
									    {
										    // A lookup that throws or returns null shows the ID
										    // and reason, then discards every node already built,
										    // so no partial diagram is left.
										    pStep = pWF.GetStep(iStepID);
										    if (pStep == null)
											    throw new ArgumentException("The workflow has no such step.");
									    }
									    catch(System.Exception ex)
									    {
										    string strMessage = string.Format(Resources.CannotInitializeWorkflow, iStepID, ex.Message);
										    MessageBox.Show(strMessage);
										    ClearLayout();
										    return;
									    }
                                        IJTXStepType2 pStepType = (IJTXStepType2)pStep;
									    pView.shape = GetShapeType(pStepType.IndicatorShape);
										    
									    var elementColorInfo = new ElementColorInfo(iColor, iBorderColor, iTextColor);

									    // Nodes are added at the origin and moved later from the
									    // Coordinates child; deselecting first keeps the new node
									    // from joining an earlier selection.
									    pCommand.init(tsWorkflow.graph, 0, 0, true);
									    tsWorkflow.selectedGraph.deselectAll(null);
									    tsWorkflow.graphManager.execute(pCommand);

									    TSNode pNewNode = pCommand.createdNode;

									    // Take advantage of the fact that TSNode(abstract).view is actually a TSEShapeView.
									    TSEShapeView newView = (TSEShapeView)pNewNode.view;

									    //store the color info so we can change it easily later
									    m_elementColors[pNewNode.ID] = elementColorInfo;
									    // Only the displayed colors of an already executed step
									    // are passed through FadeColor.
									    if(pStep.HasBeenExecuted)
									    {
										    iColor = FadeColor(iColor);
										    iBorderColor = FadeColor(iBorderColor);
										    iTextColor = FadeColor(iTextColor);
									    }
									    newView.backgroundColor = iColor;
									    newView.borderColor = iBorderColor;
									    newView.nameColor = iTextColor;
									    pNewNode.userObject = pStep;
									    if(pWFE!=null)
									    {
										    // Tooltips are only set when a workflow execution
										    // exists, so the step description wraps at 50 columns
										    // in a job view and does not appear in a plain
										    // workflow view.
										    pNewNode.toolTipText = Wrap(pStepType.Description, 50);
									    }

									    // The Label element overrides the step type name; with
									    // m_bShowStepIDs set, a label "Review" for common ID 12 is
									    // shown as "Review" and "(12)" on a second line.
									    string strTemp = GetStringElement(step_node, "Label", pStepType.Name);
									    pNewNode.name = strTemp;
									    if(m_bShowStepIDs)
										    pNewNode.name = pNewNode.name + "\n(" + pStep.CommonID.ToString() + ")";

									    // Missing sizes default to a 100 by 50 node.
									    pNewNode.width = GetIntElement(step_node, "Width", 100);
									    pNewNode.height = GetIntElement(step_node, "Height", 50);

									    // Turning off in-place editing keeps a user from renaming
									    // the node directly in the diagram.
									    pNewNode.view.disableInPlaceEditing = true;

									    //Check for Coordinates
									    if(step_node.HasChildNodes)
									    {
										    System.Collections.IEnumerator child_enum2 = step_node.ChildNodes.GetEnumerator();
										    while(child_enum2.MoveNext())
										    {
											    XmlElement childNode = (XmlElement) child_enum2.Current;
											    if(childNode.Name == "Coordinates")
											    {
												    // The last Coordinates child wins if a step has more
												    // than one.
												    pNewNode.x = GetIntElement(childNode, "X");
												    pNewNode.y = GetIntElement(childNode, "Y");
											    }
										    }
									    }
								    }
							    }
						    }
						    else if(child.Name=="Paths" && child.HasChildNodes)
						    {
							    System.Collections.IEnumerator child_enum = child.ChildNodes.GetEnumerator();

							    while(child_enum.MoveNext())
							    {
								    System.Xml.XmlElement path = (System.Xml.XmlElement)child_enum.Current;
								    if(path.Name == "Path")
								    {
									    // Source and Destination
									    int iSrcID = GetIntElement(path, "SrcId");
									    int iDesID = GetIntElement(path, "DesId");
									    // Edge line and label colors default to the step outline
									    // color when the Path element omits them.
									    int iColor = GetIntElement(path, "LineColor", StepOutlineColor);
									    int iTextColor = GetIntElement(path, "LabelColor", StepOutlineColor);

									    TSNode pSrcNode = FindNode(iSrcID);
									    TSNode pDesNode = FindNode(iDesID);

									    tsWorkflow.selectedGraph.deselectAll(null);
									    TSAddEdgeCmd pEdgeCommand = (TSAddEdgeCmd)tsWorkflow.factory.newCommand("TSAddEdgeCmd");
									    TSECurvedEdgeView pCurvedView = (TSECurvedEdgeView)tsWorkflow.factory.newEdgeView("TomSawyer.DefaultExtFactory#TSECurvedEdgeView");

									    // The arrowhead takes the line color, so both change
									    // together.
									    pCurvedView.color = iColor;
									    pCurvedView.arrowHeadColor = iColor;
									    
										    // The edge view becomes the factory default before
										    // execute, which is when the edge is created, so the
										    // new edge is curved and colored.
										    pEdgeCommand.init(pSrcNode, pDesNode, null, null, true);
										    tsWorkflow.factory.defaultEdgeView = pCurvedView;
									    tsWorkflow.graphManager.execute(pEdgeCommand);

									    TSEdge pCreatedEdge = pEdgeCommand.createdEdge;
									    // Edges have no fill, so the fill slot is stored as 0 and
									    // only the line and label colors matter.
									    var elementColorInfo = new ElementColorInfo(0, iColor, iTextColor);
									    m_elementColors[pCreatedEdge.ID] = elementColorInfo;

									    // Clearing both connectors leaves the edge attached to the
									    // node itself rather than to a connector point.
									    pCreatedEdge.fromConnector = null;
									    pCreatedEdge.toConnector = null;
                                        if(path.HasChildNodes)
										    {
											    System.Collections.IEnumerator child_enum2 = path.ChildNodes.GetEnumerator();
											    // The last bend added; null means the next bend goes
											    // directly after the source end of the edge.
											    TSPNode pPathNode = null;

											    while(child_enum2.MoveNext())
											    {
												    XmlElement childNode = (XmlElement) child_enum2.Current;
												    if(childNode.Name == "Coordinates")
												    {
													    int x = System.Convert.ToInt32(childNode.GetAttribute("X"));
													    int y = System.Convert.ToInt32(childNode.GetAttribute("Y"));
													    // Each bend is placed after the previous one and
													    // then found again by its point, so bends keep their
													    // XML order; bends at (10,20) then (30,40) are added
													    // after the start and then after the (10,20) bend.
													    pCreatedEdge.addBendAfter(pPathNode, x, y, false);
													    pPathNode = pCreatedEdge.pathNodeAtPoint(x,y);
												    }
												    else if(childNode.Name == "Path_Object")
												    {
													    // The Path object becomes the edge's userObject and
													    // carries the return codes, label text, end step IDs
													    // and assignment details.
													    Path pathObject = new Path();
													    // Write the retCodes to the path object
													    bool bDefault = System.Convert.ToBoolean(childNode.GetAttribute("Default"));
													    pathObject.Default = bDefault;
													    string sTempName = "";
													    if(bDefault == false)
													    {
														    // Return codes are stored as numbered attributes;
														    // NumRetVals="2" reads RetVal0 and RetVal1, and
														    // NumRetVals="0" gives an empty array, no label and
														    // an empty path name.
														    int iNumRetVals = System.Convert.ToInt32(childNode.GetAttribute("NumRetVals"));
														    int[] retCodes = new int[iNumRetVals];
														    for(int i = 0; i < iNumRetVals; i++)
														    {
															    retCodes[i] = System.Convert.ToInt32(childNode.GetAttribute("RetVal"+i.ToString()));
														    }
														    if(retCodes.Length>0)
														    {
															    // Only the first return code supplies the label
															    // text, even when the path matches several codes.
															    sTempName = pWF.GetReturnCodeDescription(iSrcID, iDesID, retCodes[0]);
															    //Create the label
														        TSEdgeLabel edgelabel = (TSEdgeLabel)pCreatedEdge.addLabel(sTempName);
															    edgelabel.view.nameColor = iTextColor;
														    }
														    pathObject.SetValues(retCodes);
													    }
													    //Default
													    else
													    {
														    // A default path has no stored codes, so its label
														    // text is looked up with a fixed code.
														    sTempName = pWF.GetReturnCodeDescription(iSrcID, iDesID, 52204);
														    //Create the label
														    TSEdgeLabel edgelabel = (TSEdgeLabel)pCreatedEdge.addLabel(sTempName);
														    edgelabel.view.nameColor = iTextColor;
													    }

													    pathObject.SetPathName(sTempName);
													    pathObject.SourceStep = iSrcID;
													    pathObject.TargetStep = iDesID;

													    //Find the path and ADD the Assignment information
													    if(pWF!=null)
													    {
														    // The assignment type, assignee and status come from
														    // the configured path between the same two steps,
														    // not from the XML.
														    IJTXWorkflowConfiguration2 pTempWF2 = (IJTXWorkflowConfiguration2)pWF;
														    IJTXPath pWfPath = pTempWF2.GetPath(iSrcID, iDesID);
														    IJTXPath2 pPath2 = (IJTXPath2)pWfPath;
														    pathObject.AssignedType = pPath2.AssignedType;
														    pathObject.AssignedTo = pPath2.AssignedTo;
														    pathObject.StatusID = pPath2.StatusID;
													    }
													    pCreatedEdge.userObject = pathObject;

												    }
											    }
										    }
								    }
							    }
						    }
						    else if(child.Name=="Annotations" && child.HasChildNodes)
						    {
							    System.Collections.IEnumerator child_enum = child.ChildNodes.GetEnumerator();

							    while(child_enum.MoveNext())
							    {
								    if(((System.Xml.XmlNode)child_enum.Current).Name=="Annotation")
								    {
									    System.Xml.XmlElement annonode = (System.Xml.XmlElement)child_enum.Current;
									    // The annotation text is read from a Label attribute,
									    // while its colors and size come through GetIntElement.
									    System.String label = annonode.GetAttribute("Label");
									    int iColor = GetIntElement(annonode, "Color", LabelBackColor);
									    int iBorderColor = GetIntElement(annonode, "OutlineColor", StepOutlineColor);
									    int iTextColor = GetIntElement(annonode, "LabelColor", StepOutlineColor);
									    int iWidth = GetIntElement(annonode, "Width");
									    int iHeight = GetIntElement(annonode, "Height");
									    // An annotation without a Coordinates child stays at the
									    // origin.
									    int x = 0;
									    int y = 0;

									    if(annonode.HasChildNodes)
									    {
										    System.Collections.IEnumerator child_enum2 = annonode.ChildNodes.GetEnumerator();
										    while(child_enum2.MoveNext())
										    {
											    XmlElement childNode = (XmlElement) child_enum2.Current;
											    if(childNode.Name == "Coordinates")
											    {
												    x = GetIntElement(childNode, "X");
												    y = GetIntElement(childNode, "Y");
											    }
										    }
									    }
                                        TSAddNodeCmd pCommand = (TSAddNodeCmd)tsWorkflow.factory.newCommand("TSAddNodeCmd");
									    TSEShapeView pView = (TSEShapeView)tsWorkflow.factory.newNodeView("TomSawyer.DefaultExtFactory#TSEShapeView");
									    tsWorkflow.factory.defaultNodeView = pView;
									    // Annotations are always plain rectangles, whatever step
									    // shapes are in use.
									    pView.shape = TSENodeShape.RECTANGLE;

									    pCommand.init(tsWorkflow.graph, 0, 0, true);
									    tsWorkflow.selectedGraph.deselectAll(null);
									    tsWorkflow.graphManager.execute(pCommand);

									    TSNode pNewNode = pCommand.createdNode;
									    TSEShapeView ssView = (TSEShapeView)pNewNode.view;

									    var elementColorInfo = new ElementColorInfo();
									    elementColorInfo.FillColor = iColor;
									    elementColorInfo.LabelColor = iTextColor;
									    elementColorInfo.OutlineColor = iBorderColor;
									    // Annotations get their colors stored under the node ID
									    // the same way as steps, so later color changes treat both
									    // alike.
									    m_elementColors[pNewNode.ID] = elementColorInfo;
									    ssView.backgroundColor = iColor;
									    ssView.borderColor = iBorderColor;
									    ssView.nameColor = iTextColor;
									    // Best fit and resizing let the text box adjust around its
									    // label.
									    ssView.fitToNameMode = TSNameFitMode.FIT_BEST;
									    ssView.resizable = true;

									    // The userField marker tells a text annotation apart from
									    // a step node, which carries its IJTXStep in userObject
									    // instead.
									    pNewNode.userField = m_textNode;
									    pNewNode.name = label;

									    pNewNode.width = iWidth;
									    pNewNode.height = iHeight;

									    //Check for Coordinates
									    pNewNode.x = x;
									    pNewNode.y = y;
								    }
							    }
						    }
					    }
				    }
			    }
			    // Building the graph does not count as a user edit, so PromptSave does not ask to
			    // save a freshly loaded layout.
			    m_bWorkflowModified = false;
			    tsWorkflow.invalidate(true);
            }
            catch (System.Exception ex)
            {
				// Any other failure shows its message and keeps whatever part of the graph was
				// built before the error.
				MessageBox.Show(ex.Message);
			}
            finally
            {
                m_bLoadingLayout = false;
                m_pDatabase.LogMessage(jtxLogLevel.jtxLogLevelEntrance, 1000, "~LoadLayout");
			}
		}

		/// <summary>
		/// Maps a step type's indicator to a node shape; an indicator not listed falls back to the
		/// same cap shape as a terminator.
		/// </summary>
		TSENodeShape GetShapeType(jtxStepTypeIndicator eIndicator)
		{
			switch(eIndicator)
			{
				case jtxStepTypeIndicator.jtxStepTypeIndicatorTerminator:
					return TSENodeShape.CAP;
				case jtxStepTypeIndicator.jtxStepTypeIndicatorStandard:
					return TSENodeShape.RECTANGLE;
				case jtxStepTypeIndicator.jtxStepTypeIndicatorDecision:
					return TSENodeShape.DIAMOND;
				case jtxStepTypeIndicator.jtxStepTypeIndicatorDocument:
					return TSENodeShape.DOCUMENT;
				case jtxStepTypeIndicator.jtxStepTypeIndicatorDatabase:
					return TSENodeShape.DATABASE;
				default:
					return TSENodeShape.CAP;

			}
		}

		/// <summary>
		/// Removes all nodes and then all edges from the selected graph, then redraws the control
		/// so the cleared state is shown at once.
		/// </summary>
		void ClearLayout()
		{
			System.Collections.IEnumerator enum1 = tsWorkflow.selectedGraph.nodeList.GetEnumerator();
			while(enum1.MoveNext())
			{
				TSNode pNode = (TSNode) enum1.Current;
				tsWorkflow.selectedGraph.removeNode(pNode);
			}
			
			enum1 = tsWorkflow.selectedGraph.edgeList.GetEnumerator();
			while(enum1.MoveNext())
			{
				TSEdge pEdge = (TSEdge) enum1.Current;	
				tsWorkflow.selectedGraph.removeEdge(pEdge);
			}
			tsWorkflow.invalidate(true);
		}

		/// <summary>
		/// Returns the stored layout XML, or an empty string when no row matches or reading fails.
		/// A cached job is tried first, then a job type's workflow, then the panel's workflow. A
		/// job type whose Workflow is null returns an empty string without trying m_pWorkflow.
		/// </summary>
		string GetStringFromBlob()
		{
			string sValue;

			try
			{
				sValue = "";
				IFeatureWorkspace pFeatureWS = (IFeatureWorkspace) m_pDatabase.JTXWorkspace;
				IRow pRow = null;
				IQueryFilter pQueryFilter = new QueryFilter();

				bool bLookingForJob = true;
				//See if we are looking at the job - we should always attempt to look at the job first
				if (m_jobCache.IsJobCached)
				{
					// For a cached job with ID 42 the filter is "JOBID=42"; only the first
					// matching row is read.
					String strWhereClause = "JOBID=" + m_jobCache.CachedJob.ID;
					ITable pBlobTable = pFeatureWS.OpenTable(m_pDatabase.QualifyDatasetName(Constants.JTX_TABLE_JOB_BLOB));
					pQueryFilter.WhereClause = strWhereClause;
					ICursor pCur = pBlobTable.Search(pQueryFilter, false);
					pRow = pCur.NextRow();
					bLookingForJob = true;
				}
				//Try Job Type
				else if (m_pJobType != null)
				{
					if (((IJTXJobType3)m_pJobType).Workflow!=null)
					{
						// The job type blob table is keyed by the workflow's ID in its JOBTYPEID
						// column, not by the job type's own ID.
						String strWhereClause = "JOBTYPEID=" + ((IJTXJobType3)m_pJobType).Workflow.ID;
						ITable pBlobTable = pFeatureWS.OpenTable(m_pDatabase.QualifyDatasetName(Constants.JTX_TABLE_JOB_TYPE_BLOB));
						pQueryFilter.WhereClause = strWhereClause;
						ICursor pCur = pBlobTable.Search(pQueryFilter, false);
						pRow = pCur.NextRow();
						// The flag chooses which blob field name to look up, since the job and job
						// type tables name it separately.
						bLookingForJob = false;
					}
				}
				//Try Workflows
				else if (m_pWorkflow != null)
				{
					String strWhereClause = "JOBTYPEID=" + m_pWorkflow.ID;
					ITable pBlobTable = pFeatureWS.OpenTable(m_pDatabase.QualifyDatasetName(Constants.JTX_TABLE_JOB_TYPE_BLOB));
					pQueryFilter.WhereClause = strWhereClause;
					ICursor pCur = pBlobTable.Search(pQueryFilter, false);
					pRow = pCur.NextRow();
					bLookingForJob = false;
				}


				if (pRow != null)
				{
					IJTXBlobHelper pBlobHelper = new JTXBlobHelperClass();
					// If the table-specific field name is not found, the generic "BLOB_FIELD"
					// column is used instead.
					int iBlobField = pRow.Fields.FindField(bLookingForJob?Constants.FIELD_JOB_BLOB:Constants.FIELD_JOBTYPE_BLOB);
					if(iBlobField < 0)
                    {
						iBlobField = pRow.Fields.FindField("BLOB_FIELD");
                    }
					IMemoryBlobStream pBlobStream = (IMemoryBlobStream) pRow.get_Value(iBlobField);
					// The blob helper turns the stored stream back into the XML text that
					// LoadLayout parses.
					sValue = pBlobHelper.StreamToString(pBlobStream);
				}

				return sValue;
			}
			catch (System.Exception ex)
			{
				// The error is shown here, and the empty result makes LoadLayout stop without a
				// layout.
				MessageBox.Show(ex.Message);
				return "";
			}
		}
		/// <summary>
		/// Writes the layout string to the same row GetStringFromBlob reads. An existing row is
		/// updated in place, and a new row is inserted the first time. Returns true on success, or
		/// shows the error and returns false.
		/// </summary>
		bool SaveBlobToDB(string blobStr)
		{
			try
			{
				IJTXBlobHelper pBlobHelper = new JTXBlobHelperClass();
				// The string is converted to a stream before any table is opened, so the same
				// stream serves both the insert and the update branch.
				IMemoryBlobStream pBlobStream = pBlobHelper.StringToStream(blobStr);

				IFeatureWorkspace pFeatureWS = (IFeatureWorkspace) m_pDatabase.JTXWorkspace;
				ITable pBlobTable;
				IQueryFilter pQueryFilter = new QueryFilter();
				//Update - note we update for both job and job type to see if a record is already there
				if (m_jobCache.IsJobCached)
				{
					pBlobTable = pFeatureWS.OpenTable(m_pDatabase.QualifyDatasetName(Constants.JTX_TABLE_JOB_BLOB));
					string strWhereClause = "JOBID=" + m_jobCache.CachedJob.ID.ToString();
					pQueryFilter.WhereClause = strWhereClause;
				}
				else
				{
					pBlobTable = pFeatureWS.OpenTable(m_pDatabase.QualifyDatasetName(Constants.JTX_TABLE_JOB_TYPE_BLOB));
					// The key is the one GetStringFromBlob reads: the job type's workflow, else the
					// workflow.
					int id = 0;
					if(m_pJobType==null)
					{
						id = m_pWorkflow.ID;
					}
					else
					{
						id = ((IJTXJobType3)m_pJobType).Workflow.ID;
					}
					string strWhereClause = "JOBTYPEID=" + id;
					pQueryFilter.WhereClause = strWhereClause;
				}

				// An update cursor is opened first only to find out whether a row already exists
				// for this key.
				ICursor pCur = pBlobTable.Update(pQueryFilter, false);
				IRow pRow = pCur.NextRow();

				//Insert (if this is the first time saving the record)
				if(pRow  == null)
				{
					// A buffered insert cursor is used; the Flush below writes the buffered row to
					// the table.
					pCur = pBlobTable.Insert(true);
					IRowBuffer pRowBuf = pBlobTable.CreateRowBuffer();

					// The key field is filled in the same priority order the read path uses, so
					// the new row is found on the next load.
					if(m_jobCache.IsJobCached)
					{
						pRowBuf.set_Value(pRowBuf.Fields.FindField("JOBID"), m_jobCache.CachedJob.ID);
					}
					else if(m_pJobType != null)
					{
						pRowBuf.set_Value(pRowBuf.Fields.FindField("JOBTYPEID"), ((IJTXJobType3)m_pJobType).Workflow.ID);
					}
					else if(m_pWorkflow != null)
					{
						pRowBuf.set_Value(pRowBuf.Fields.FindField("JOBTYPEID"), m_pWorkflow.ID);
					}
					// Job rows and job type rows name their blob field separately, with
					// "BLOB_FIELD" as the fallback, matching the read path.
					int iBlobField = pRowBuf.Fields.FindField(m_jobCache.IsJobCached?Constants.FIELD_JOB_BLOB:Constants.FIELD_JOBTYPE_BLOB);
					if(iBlobField < 0)
					{
						iBlobField = pRowBuf.Fields.FindField("BLOB_FIELD");
					}
					pRowBuf.set_Value(iBlobField, pBlobStream);
					pCur.InsertRow(pRowBuf);
					pCur.Flush();
				}
				//Update
				else
				{
					int iBlobField = pRow.Fields.FindField(m_jobCache.IsJobCached?Constants.FIELD_JOB_BLOB:Constants.FIELD_JOBTYPE_BLOB);
					if(iBlobField<0)
					{
						iBlobField = pRow.Fields.FindField("BLOB_FIELD");
					}
					pRow.set_Value(iBlobField, pBlobStream);
					// Store writes the changed blob back to the existing row.
					pRow.Store();
				}
				return true;
			}
			catch (System.Exception ex)
			{
				MessageBox.Show(ex.Message);
				return false;
			}
		}

		void CanWorkStep(int stepID)
		{
		}
		/// <summary>
		/// Reports m_bChangedSteps as it stands; this file only reads it.
		/// </summary>
		public bool StepsChanged
		{
			get
			{
				return m_bChangedSteps;
			}
		}
		
		/// <summary>
		/// The panel is hidden only when this control is disabled on its own, that is when it has
		/// no parent or its parent is still enabled.
		/// </summary>
		private void Workflow_EnabledChanged(object sender, System.EventArgs e)
		{
			// Mono disables the whole window while a modal dialog is shown; that leaves the pane.
			if(Enabled == false && (Parent == null || Parent.Enabled))
			{
				panel2.Visible = false;
			}
		}

		private void splitter1_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
		{
		}

		private void panel2_Resize(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Returns true when there is nothing to save or the save succeeded. If the layout is
		/// modified but an execution exists and is ready to work, no prompt is shown and false is
		/// returned. Answering No also returns false.
		/// </summary>
		public bool PromptSave()
		{
			bool bResult = !m_bWorkflowModified;
			IJTXWorkflowExecution pWFE = GetWFExec();
			IJTXWorkflowConfiguration pWFC = GetWFConfig();
			if(m_bWorkflowModified)
			{
				if(pWFE==null || !pWFE.readyToWork)
				{
                    DialogResult result = MessageBox.Show(Resources.PromptSave, Resources.SaveWorkflow, 
                                                                MessageBoxButtons.YesNo);
					if(result == DialogResult.Yes)
					{
						bResult=SaveWorkflow();
					}
				}
			}
			return bResult;
		}

		private void treeViewStepTypes_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			TreeNode selectedNode = treeViewStepTypes.GetNodeAt(e.X, e.Y);

			// A press counts toward a drag only if it comes at least one system double-click
			// interval after the previous press, so the second click of a double click does not
			// start a drag.
			if((e.Button & MouseButtons.Left) == MouseButtons.Left && selectedNode != null && DateTime.Now >= m_pTreeViewMouseDownTime.AddMilliseconds(SystemInformation.DoubleClickTime))
			{
				m_pSelectedNode = selectedNode;
				m_bMouseDown = true;
			}
			// Every press updates the timestamp, whether or not it armed a drag.
			m_pTreeViewMouseDownTime = DateTime.Now;
		}

		private void treeViewStepTypes_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
		}

		private void treeViewStepTypes_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if((e.Button & MouseButtons.Left) == MouseButtons.Left)
			{
				// Only child nodes can be dragged, not the top-level tree nodes; the drop data is
				// the node's text.
				if(m_bMouseDown && m_pSelectedNode.Parent != null)
					treeViewStepTypes.DoDragDrop(m_pSelectedNode.Text, DragDropEffects.Copy | DragDropEffects.Move);
			}
		}

		private void treeViewStepTypes_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if((e.Button & MouseButtons.Left) == MouseButtons.Left)
			{
				// Releasing the left button disarms dragging until the next qualifying press.
				m_bMouseDown=false;
			}
		}

		/// <summary>
		/// Makes the step under the context menu the current step of the running job. The graph
		/// object is taken from the menu item's Tag, and nothing happens without an execution, a
		/// tagged node or a step attached to that node.
		/// </summary>
		private void menuSetCurrentStep_Click(object sender, System.EventArgs e)
		{
			try
			{
				IJTXWorkflowExecution pWFE = GetWFExec();
				IJTXWorkflowConfiguration pWFC = GetWFConfig();
				if(pWFE!=null)
				{
					// A workflow whose steps are all complete only shows a message.
					if(pWFE.StepsComplete())
					{
						Message(Resources.WorkflowCompleted);
						return;
					}
					if(menuSetCurrentStep.Tag == null)
					{
						return;
					}
					TSGraphObject pGraphObject = (TSGraphObject)menuSetCurrentStep.Tag;
			
					if(pGraphObject != null && pGraphObject.isNode())
					{
						// When IsCurrent reports true for the node, a message is shown and the
						// current step is not changed.
						if(IsCurrent(pGraphObject))
						{
							Message(Resources.StepNotCurrent);
							return;
						}
						IJTXStep pStep = (IJTXStep)((TSNode)pGraphObject).userObject;
						if(pStep==null)
						{
							return;
						}
						int stepID = pStep.StepID;
						try
						{
							IJTXWorkflowExecution3 pExec3 = pWFE as IJTXWorkflowExecution3;
							// Passing this panel as the caller lets the execution report back
							// through the IJTXWorkflowExecutionCaller interface.
							pExec3.SetAsCurrentStep(stepID, this);
						}
						catch(System.Exception ex)
						{
							MessageBox.Show(string.Format(Resources.WorkflowPanelSetAsCurrentError, ex.Message), Resources.Error);
						}
					}
				}		
			}
			catch(System.Exception ex)
			{
				MessageBox.Show(ex.Message, Resources.Error);
			}
		}

		/// <summary>
		/// Shows the step type context menu on a right click, but only when the configuration being
		/// edited is a job type or a workflow.
		/// </summary>
		private void treeViewStepTypes_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Right)
			{
				IJTXWorkflowConfiguration pWFC = GetWFConfig();
				if(pWFC is IJTXJobType || pWFC is IJTXWorkflow)
				{
					TreeViewHitTestInfo nodeInfo = treeViewStepTypes.HitTest(e.Location);
					// The first menu item is enabled on every right click; the second is enabled
					// only when a child node is hit.
					contextMenuStepType.MenuItems[0].Enabled = true;
					// Empty space or a top-level node tags the first item with that node, possibly
					// null, and clears the second item's tag. A child node is given to the second
					// item instead, so only one item carries a tag.
					if((nodeInfo.Node == null) || (nodeInfo.Node.Parent == null))
					{
						contextMenuStepType.MenuItems[0].Tag = nodeInfo.Node;
						contextMenuStepType.MenuItems[1].Enabled = false;
						contextMenuStepType.MenuItems[1].Tag = null;
					}
					else
					{
						contextMenuStepType.MenuItems[1].Enabled = true;
						contextMenuStepType.MenuItems[1].Tag = nodeInfo.Node;
						contextMenuStepType.MenuItems[0].Tag = null;
					}
					contextMenuStepType.Show(treeViewStepTypes, e.Location);
				}
			}
		}
	}
}
