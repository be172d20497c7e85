using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTXUI.Properties;
using ESRI.ArcGIS.JTX.TomSawyer;
using ESRI.ArcGIS.JTX.AxTomSawyer;
using ESRI.ArcGIS.JTXUI.JTXShared;
using ESRI.ArcGIS.JTX.Utilities;

namespace ESRI.ArcGIS.JTXUI
{
    public partial class subpanelWorkflow : UserControl, IJTXJobPanel, IJTXWorkflowExecutionCaller, IJTXWorkflowPanel
    {
        #region "Toolbar and Context Menus Commands"

        //Local function to repair the workflow in the workflow configuration (tables)
        private bool RepairWorkflow()
        {
            // Rebuilds the step and path tables from the diagram: every path and step is removed,
            // the configuration is cleared, then steps and paths are added again so each node gets
            // a newly issued step ID. Returns false on the first node or edge that carries no
            // step, or on an error; either can leave the tables partly rebuilt.
            IJTXWorkflowExecution wfExec = GetWFExec();          
            IJTXWorkflowConfiguration wfConfig = GetWFConfig();
			
			//ONLY if the workflow has not started and config is not ready to execute
            if (wfExec != null && wfExec.readyToWork)
				return false;
					
            //Delete paths from table
            try
            {
                // Delete the paths
                TSDList edgelst = tsWorkflow.selectedGraph.edgeList;

                // Paths are removed before steps so no path is left pointing at a step that no
                // longer exists.
                if (edgelst != null && edgelst.length > 0)
                {
                    foreach (TSEdge pEdge in edgelst)
                    {
                        // Each node's userObject holds its IJTXStep here; the later passes replace
                        // it with the step type ID and then with the new step.
                        IJTXStep pSourceStep = (IJTXStep)pEdge.sourceNode.userObject;
                        IJTXStep pTargetStep = (IJTXStep)pEdge.targetNode.userObject;

                        if (pSourceStep == null || pTargetStep == null)
                            return false;

                        wfConfig.RemovePath(pSourceStep.StepID, pTargetStep.StepID);

                    }
                }

                // Delete the nodes
                TSDList nodelst = tsWorkflow.selectedGraph.nodeList;
                if (nodelst != null && nodelst.length > 0)
                {
                    foreach (TSNode pNode in nodelst)
                    {
                        // Skip text nodes
                        if (pNode.userField != m_textNode)
                        {
                           // Text nodes are skipped above because they hold no step in userObject.
                           IJTXStep pStep = (IJTXStep)pNode.userObject;

                            if (pStep == null)
                                return false;


                            // The step type ID is read before RemoveStep, because the node keeps
                            // only this ID until the step is added again.
                            object StepTypeID = pStep.StepTypeID;

                            wfConfig.RemoveStep(pStep.StepID);
                            // The node holds the boxed step type ID until the re-add pass, which
                            // unboxes it with a cast to int.
                            pNode.userObject = StepTypeID;
                        }
                    }
                }

                //Clear table
                wfConfig.Clear();

                // Add the nodes again
                nodelst = tsWorkflow.selectedGraph.nodeList;
                if (nodelst != null && nodelst.length > 0)
                {
                    foreach (TSNode pNode in nodelst)
                    {
                        // Skip text nodes
                        if (pNode.userField != m_textNode)
                        {
                            // A second pass is needed because the node list is read again after
                            // Clear; only non-text nodes hold a type ID at this point.
                            IJTXStep pStep = null;

                            //get configuration step id
                            int iStepTypeID = (int)pNode.userObject;
                            // Cleared first so that, if AddStep or GetStep throws, the node is not
                            // left holding a stale type ID that looks like a step.
                            pNode.userObject = null;
                           
                            //Get step id
                            int StepID = wfConfig.AddStep(iStepTypeID);
                            // The step is read back by its new ID so that the node and the paths
                            // below refer to the object the configuration holds.
                            pStep = wfConfig.GetStep(StepID);

                            if (pStep == null)
                                return false;

                            //Assign step to node
                            pNode.userObject = pStep;
                        }
                    }
                }

                // Add the paths again
                edgelst = tsWorkflow.selectedGraph.edgeList;
                // Paths are added last because they need the new step IDs now stored on both end
                // nodes.
                if (edgelst != null && edgelst.length > 0)
                {
                    foreach (TSEdge pEdge in edgelst)
                    {
                        IJTXStep pSourceStep = (IJTXStep)pEdge.sourceNode.userObject;
                        IJTXStep pTargetStep = (IJTXStep)pEdge.targetNode.userObject;

                        if (pSourceStep == null || pTargetStep == null)
                            return false;

                        // The edge's Path keeps the path values and name across the rebuild; the
                        // old step IDs are not reused.
                        Path path = (Path)pEdge.userObject;
                        bool bIsDefaultPath = path.Default;   
                        int[] values = path.GetValues();

                        string pathName = path.GetPathName();

                        // A default path is stored once under 52204; otherwise one row is added
                        // per value, so a path with three values gives three rows with the same
                        // name.
                        if (bIsDefaultPath)
                        {
                            //Add path with Path.Default value
                            wfConfig.AddPath(pSourceStep.StepID, pTargetStep.StepID, 52204, pathName);
                        }
                        else
                        {
                            //Add paths for every value
                            for (int i = 0; i < values.Length; i++)
                            {
                                wfConfig.AddPath(pSourceStep.StepID, pTargetStep.StepID, values[i], pathName);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are shown, and a rebuild that stopped partway reports failure.
                MessageBox.Show(string.Format(Resources.WorkflowPanelRepairError, ex.Message), Resources.Error);
                return false;
            }
           


            return true;

        }
        
        //Local function called by the commands below to validate the workflow configuration.
        internal bool ValidateWorkflow()
        {
            // Validate the workflow. If any errors pop up a dialog. If everything is valid, save.
            try
            {
                //Get the current configuration
                IJTXWorkflowConfiguration pWorkflowConfig = GetWFConfig();

                //Call function to check contiguity of the workflow diagram,
                //the total number of steps in the configuration, the start step, end step
                //and any paths between existing failing steps
                IJTXWorkflowValidationResult pWFValidationResult = pWorkflowConfig.ValidateWorkflow();

                //Check for any errors
                if (pWFValidationResult.resultCode != (int)eJTXWorkflowValidationResultCodes.jtxworkflowvalidResultOK)
                {
                    // Collects the failing step names, each on its own line after a blank line,
                    // for the {0} slot of the message chosen below.
                    string sStepNames = "";

                    if (pWFValidationResult.stepsFailed != null)
                    {
                        //Offer a repair when the diagram and the stored workflow differ
                        bool bDiagramMatches;
                        // CompareWorkflow sets bDiagramMatches; the repair offer appears only
                        // when it returns true and the diagram does not match.
                        if (CompareWorkflow(out bDiagramMatches) && !bDiagramMatches)
                        {
                            DialogResult choice = MessageBox.Show(Resources.CannotValidateWorkflowErrorCompareChoice, Resources.CaptionValidateWorkflow, MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                            if (choice == DialogResult.Yes)
                            {
                                // If RemoveUnmatchedStepsAndPaths fails or the workflow is still invalid,
                                // control falls through to the per-step handling below.
                                if (RemoveUnmatchedStepsAndPaths())
                                {
                                    //Revalidate the workflow
                                    IJTXWorkflowValidationResult pWFValidationResult2 = pWorkflowConfig.ValidateWorkflow();

                                    //Check for any errors
                                    if (pWFValidationResult2.resultCode == (int)eJTXWorkflowValidationResultCodes.jtxworkflowvalidResultOK)
                                    {
                                        tsWorkflow.invalidate(true);

                                        MessageBox.Show(Resources.SuccessfullyValidated, Resources.ValidWorkflow, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                        return (true);
                                    }
                                }
                            }
                        }

                        for (int i = 0; i < pWFValidationResult.stepsFailed.Count; i++)
                        {
                            if (i == 0)
                                sStepNames += "\n\n";
                            if (i > 0)
                                sStepNames += "\n";
                            // A positive StepTypeID means the step still maps to a step type, so
                            // only its name is added; zero or less triggers the repair prompt.
                            if (pWFValidationResult.stepsFailed[i].StepTypeID > 0)
                            {
                                try
                                {
                                    // The cast succeeds only if the step object also implements
                                    // IJTXStepType; if it does not, the whole validation fails
                                    // through the outer catch.
                                    sStepNames += ((IJTXStepType)pWFValidationResult.stepsFailed[i]).Name;
                                }
                                catch (Exception)
                                {
                                    throw new Exception(string.Format(Resources.CannotValidateWorkflowFundamentalError, pWFValidationResult.stepsFailed[i].StepID));
                                }
                            }
                            else
                            {
                                string strMsg = string.Format(Resources.CannotValidateWorkflowErrorChoice, pWFValidationResult.stepsFailed[i].StepID);
                                // Answering Yes rebuilds the whole workflow and returns; answering
                                // No moves on to the next failing step.
                                DialogResult choice = MessageBox.Show(strMsg, Resources.CaptionValidateWorkflow, MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                                if (choice == DialogResult.Yes)
                                {
                                    if (!RepairWorkflow())
                                        throw new Exception(string.Format(Resources.CannotValidateWorkflowFundamentalError, pWFValidationResult.stepsFailed[i].StepID));
                                    //Re-validate
                                    IJTXWorkflowValidationResult pWFValidationResult2 = pWorkflowConfig.ValidateWorkflow();

                                    //Check for any errors
                                    if (pWFValidationResult2.resultCode == (int)eJTXWorkflowValidationResultCodes.jtxworkflowvalidResultOK)
                                    {
                                        tsWorkflow.invalidate(true);

                                        MessageBox.Show(Resources.SuccessfullyValidated, Resources.ValidWorkflow, MessageBoxButtons.OK, MessageBoxIcon.Information);
                                        return (true);
                                    }
                                    else
                                    {
                                        throw new Exception(string.Format(Resources.CannotValidateWorkflowFundamentalError, pWFValidationResult.stepsFailed[i].StepID));
                                    }
                                }
                            }
                        }
                    }

                    // The message is chosen by result code; codes without a branch, such as the
                    // failing-steps code, use the generic text.
                    string sInvalidMessage = "";
                    string sCaption = Resources.IncorrectWorkflow;

                    //If   resultCode            >        Value             >      Description
                    //----------------------------------------------------------------------------
                    //0                             jtxworkflowvalidResultOK      No Error
                    //1                             jtxworkflowvalidResultMultipleStart   Multiple start steps
                    //2                             jtxworkflowvalidResultMultipleEnd Multiple end steps
                    //3                             jtxworkflowvalidResultFloatingSteps   Steps not linked to each other
                    //4                             jtxworkflowvalidResultLoopToSelf  Loop back on to self (not to be confused with loop back on to other step)
                    //5                             jtxworkflowvalidResultNoStartStep No start step specified
                    //6                             jtxworkflowvalidResultNoEndStep   No end step specified
                    //7                             jtxworkflowvalidResultStepsFailed Existing steps with failing state with no fail step or connection to fail step or another execution step
                  
                    if (pWFValidationResult.resultCode == (int)eJTXWorkflowValidationResultCodes.jtxworkflowvalidResultFloatingSteps)
                    {
                        sInvalidMessage = Resources.WorkflowErrorFloatingSteps;
                    }
                    else if (pWFValidationResult.resultCode == (int)eJTXWorkflowValidationResultCodes.jtxworkflowvalidResultLoopToSelf)
                    {
                        sInvalidMessage = Resources.WorkflowErrorLoopsToSelf;
                        
                    }
                    else if (pWFValidationResult.resultCode == (int)eJTXWorkflowValidationResultCodes.jtxworkflowvalidResultMultipleEnd)
                    {
                        sInvalidMessage = Resources.WorkflowErrorMultipleEndSteps;
                    }
                    else if (pWFValidationResult.resultCode == (int)eJTXWorkflowValidationResultCodes.jtxworkflowvalidResultMultipleStart)
                    {
                        sInvalidMessage = Resources.WorkflowErrorMultipleStart;
                    }
                    else if (pWFValidationResult.resultCode == (int)eJTXWorkflowValidationResultCodes.jtxworkflowvalidResultNoEndStep)
                    {
                        sInvalidMessage = Resources.WorkflowErrorNoExitStep;
                    }
                    else if (pWFValidationResult.resultCode == (int)eJTXWorkflowValidationResultCodes.jtxworkflowvalidResultNoStartStep)
                    {
                        sInvalidMessage = Resources.WorkflowErrorNoStartStep;
                    }
                    else
                    {
                        sInvalidMessage = Resources.InvalidWorkflow;
                    }

                    // Formats the chosen message with the failing step names, which stay empty
                    // when stepsFailed is null.
                    sInvalidMessage = string.Format (sInvalidMessage, sStepNames);

                    MessageBox.Show(sInvalidMessage, sCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    tsWorkflow.invalidate(true);

                    MessageBox.Show(Resources.SuccessfullyValidated, Resources.ValidWorkflow, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return (true);
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown above, including the deliberate ones, ends here with only
                // its message shown.
                MessageBox.Show(ex.Message);
                return (false);
            }

			return false;
        }

        //Property to indicate if the workflow has been modified but not saved.
        internal bool WorkflowDirty
        {
            get { return this.m_bWorkflowModified;}
            set {this.m_bWorkflowModified = value;}
        }

        //Returns a reference to the job currently selected in the cached job manager
        internal IJTXJob CurrentJob
        {
            // Reads the cache each time, so it follows the job switching without any local copy.
            get { return this.m_jobCache.CachedJob; }
        }

        //Returns a reference to the job type currently selected in the cached job manager
        internal IJTXJobType CurrentJobType
        {
            get { return this.m_pJobType; }
        }

        //Returns a reference to the current workflow
        internal IJTXWorkflow CurrentWorkflow
        {
            get { return this.m_pWorkflow; }
        }

        //Returns a reference to the IJTXWorkflowConfiguration object
        internal IJTXWorkflowConfiguration CurrentWorkflowConfiguration
        {
            get { return GetWFConfig(); }
        }

        //Returns a reference to the IJTXWorkflowExecution object for the current active workflow
        //on the current cached job; will be NULL if the workflow hasn't been initialized yet
        internal IJTXWorkflowExecution CurrentWorkflowExecution
        {
            // Null before the workflow is initialized, so callers must check for it.
            get { return GetWFExec(); }
        }

        //Returns a reference to the TomSawyer workflow renderer for other
        //objects to use for rendering at other scales (for example a layout view of the workflow)
        internal AxTSUnicodeGraphEditorControl WorkflowControl
        {
            get { return this.tsWorkflow; }
        }

        //The currently selected tool in the TomSawyer component window
        internal jtxWorkflowTool CurrentWorkflowControlTool
        {
            get { return this.m_eCurrentWorkflowTool; }
            set
            {
                m_eCurrentWorkflowTool = value;
                // Keeps the stored tool and the control's active tool the same.
                SetTool(value);
            }
        }

        //Invoked when the user wants to assign the selected step to a different user
        internal void AssignSelectedStepToUser()
        {

            //Assigns a step to a user.
            try
            {
                TSDList pSelectedNodes;

                //Get all selected nodes
                pSelectedNodes = tsWorkflow.selectedGraph.selectedNodeList();
                
                //Check we have at least one selection
                if (pSelectedNodes.length != 1)
                {
                    // Exactly one selected node is required; zero or several selections give the
                    // same prompt.
                    Message(Resources.SelectOneStep);
                    return;
                }

                IJTXWorkflowConfiguration pWFConfig = GetWFConfig();
                IJTXWorkflowExecution pWFExec = GetWFExec();

                System.Collections.IEnumerator e = pSelectedNodes.GetEnumerator();
                // The list is known to have one element, so a single MoveNext reaches it.
                e.MoveNext();

                TSGraphObject tsObject = (TSGraphObject)e.Current;

                //Check if it's a node
                if (tsObject != null && tsObject.isNode())
                {
                    TSNode tsNode = (TSNode)tsObject;

                    if (tsNode == null || tsNode.userObject == null || !(tsNode.userObject is IJTXStep))
                        return;

                    int stepID = ((IJTXStep)tsNode.userObject).StepID;
                    // The step is fetched from the configuration by ID rather than used directly
                    // from the node, so the dialog edits the configuration's own object.
                    IJTXStep pStep = pWFConfig.GetStep(stepID);

                    if (pStep == null)
                        return;

                    // Stored upper-cased so that a change in letter case alone does not count as a
                    // reassignment.
                    string previousAssignedTo = pStep.AssignedTo.ToUpper();

                    bool bReadyToWork = true;
                    if (pWFExec != null)
                    {
                        IJTXJob pJob = pWFExec as IJTXJob;
                        // The dialog is told the job is workable unless its stage is closed; with
                        // no execution object it is treated as workable.
                        bReadyToWork = !(pJob.Stage.Equals(jtxJobStage.jtxJobStageClosed));
                    } 
                    
                    // Editing is allowed only while the workflow has not been committed, or when
                    // there is no execution object.
                    bool bAllowEdit = (pWFExec != null ? !pWFExec.readyToWork : true);
                    
                    AssignStep pAssignStep = new AssignStep(m_pDatabase, pStep, bAllowEdit, CheckPrivileges, bReadyToWork);

                    if (pAssignStep.ShowDialog(this) == DialogResult.OK)
                    {
                        //force a save and notification if workflow committed 
                        if (m_jobCache.IsJobCached)
                        {
                            // Logging and notifying happen only when the assignee actually
                            // changed.
                            if (pAssignStep.Step.AssignedTo.ToUpper() != previousAssignedTo)
                            {
                                IPropertySet pPropSet = new PropertySet();
                                IJTXStepType stepType = pStep as IJTXStepType;
                                string sStepName = stepType.Name + " (" + pStep.StepID.ToString() + ")";
                                pPropSet.SetProperty("[STEP]", sStepName);
                                pPropSet.SetProperty("[CUR_STEP_USER]", pAssignStep.Step.AssignedTo);

                                // The job action is logged only if that activity type is
                                // configured, but the notification is always sent.
                                if (ConfigurationCache.GetActivityType (Constants.ACTTYPE_ASSIGN_STEP) != null)
                                    m_jobCache.CachedJob.LogJobAction(ConfigurationCache.GetActivityType(Constants.ACTTYPE_ASSIGN_STEP), pPropSet, "");
                                
                                JobUtilities.SendNotification(Constants.NOTIF_STEP_ASSIGNED, m_pDatabase, m_jobCache.CachedJob, pPropSet);

                                tsWorkflow.invalidate(true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        //Invoked when the user wants to change the percent complete on the selected step
        internal void ChangeSelectedStepPercentComplete()
        {

            //Changes the Percent Complete for the selected step
            try
            {
                // All three interfaces are taken from the same cached job object.
                IJTXJob2 job2 = m_jobCache.CachedJob as IJTXJob2;
                IJTXWorkflowConfiguration pWFConfig = this.m_jobCache.CachedJob as IJTXWorkflowConfiguration;
                IJTXWorkflowExecution wfExec = this.m_jobCache.CachedJob as IJTXWorkflowExecution;

                int[] stepArray = wfExec.GetCurrentSteps();
                // The percentage is set on the current step, so it is allowed only when exactly
                // one step is active.
                if (stepArray.Length == 1)
                {
                    IJTXStep2 workflowStep = pWFConfig.GetStep(stepArray[0]) as IJTXStep2;

                    ChangeStepPercentCompleteForm form = new ChangeStepPercentCompleteForm();
                    // Converted to int for the form; any fractional part is dropped.
                    form.PercentComplete = (int) workflowStep.StepPercComplete;
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        job2.SetCurrentStepPercentageComplete(form.PercentComplete);
                        // Subscribers to OnJobUpdated are told the job changed so they can refresh.
                        if (m_onJobUpdated != null)
                        {
                            m_onJobUpdated(this, new JobUpdatedEventArgs());
                        }
                    }
                }
                else
                {
                    MessageBox.Show("This tool is only available when one step is active.");
                }


            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        //Invoked when the user wants to delete the selected edge or node
        internal void DeleteSelectedObject()
        {
         
            DeleteSelected_GraphAndDB();


        }

        //Invoked when the user wants to clear the configured workflow
        internal void ClearWorkflow()
        {
            try
            {
                IJTXWorkflowConfiguration pWorkflowConfig = GetWFConfig();

                DialogResult choice = MessageBox.Show(Resources.ConfirmClear, Resources.ClearWorkflow, MessageBoxButtons.YesNo, MessageBoxIcon.Question);

                if (choice == DialogResult.Yes)
                {
                    // Clears the configuration tables before the graph, so the diagram only
                    // mirrors a clear that already took place.
                    pWorkflowConfig.Clear();

                    // Update the workflow graph
                    if (tsWorkflow.selectedGraph.nodeList.length > 0)
                    {
                        TSDList nodelst = tsWorkflow.selectedGraph.nodeList;
                        foreach (TSNode pNode in nodelst)
                        {
                            // Removing a node usually removes its attached edges too, so the edge
                            // pass below may find nothing left.
                            tsWorkflow.selectedGraph.removeNode(pNode);
                        }

                        TSDList edgelst = tsWorkflow.selectedGraph.edgeList;
                        foreach (TSEdge pEdge in edgelst)
                        {
                            tsWorkflow.selectedGraph.removeEdge(pEdge);
                        }

                        // Marked as modified only when the graph had nodes; clearing an empty
                        // graph leaves the flag unchanged.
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

        //Invoked when the user wants to promote the workflow config to execution state
        internal void CommitWorkflow()
        {
            try
            {
                //Query the user if they have any unsaved changes and they want to save
                bool saved = PromptSave();
                // Nothing is committed unless PromptSave reports success, so unsaved diagram edits
                // are never committed.
                if (saved)
                {
                    // An empty diagram is refused before SetReadyToWork, so no job is committed
                    // without steps.
                    if (tsWorkflow.selectedGraph.nodeList.length == 0)
                    {
                        MessageBox.Show(Resources.CommitEmptyWorkflow);
                        return;
                    }

                    IJTXJobWorkflowConfiguration pJobConfig = (IJTXJobWorkflowConfiguration)m_jobCache.CachedJob;
                    pJobConfig.SetReadyToWork();

                    //set the status on commit workflow
                    if (ConfigurationCache.AutoStatusAssign)
                    {
                        IJTXStatus status = null;
                        // When step-based status is enabled, the first step's status is used if it
                        // has one (ID 0 or more); otherwise the default job status update runs.
                        if (ConfigurationCache.UseStepStatusAssign)
                        {
                            //if use the first step to assign status
                            IJTXWorkflowConfiguration pWFConfig = GetWFConfig();
                            int firstStep = pWFConfig.GetFirstStep();
                            IJTXStep3 step = pWFConfig.GetStep(firstStep) as IJTXStep3;
                            int statusID = -1;
                            if (step != null)
                                statusID = step.StatusID;
                            if (statusID >= 0)
                                status = m_pDatabase.ConfigurationManager.GetStatusByID(statusID);
                        }
                        if (status != null)
                        {
                            m_jobCache.CachedJob.Status = status;
                            // Store persists the status that was just set on the job.
                            m_jobCache.CachedJob.Store();
                        }
                        else
                            JobUtilities.UpdateStatusOfJob(m_pDatabase, m_jobCache.CachedJob, true);

                        // We update the status, notify the subscribers
                        if (m_onJobUpdated != null)
                        {
                            m_onJobUpdated(this, new JobUpdatedEventArgs());
                        }
                    }

                    //Log the action with the job and wake any listeners                
                    if (ConfigurationCache.GetActivityType(Constants.ACTTYPE_COMMIT_WORKFLOW) != null)
                        m_jobCache.CachedJob.LogJobAction(ConfigurationCache.GetActivityType(Constants.ACTTYPE_COMMIT_WORKFLOW), null, null);
                    
                    // Unlike the job action log, the commit notification is always sent.
                    JobUtilities.SendNotification(Constants.NOTIF_WORKFLOW_COMMITTED, m_pDatabase, m_jobCache.CachedJob, null);

                    // Read again from the job configuration so that readyToWork shows the state
                    // after SetReadyToWork.
                    IJTXWorkflowExecution wfExec = (IJTXWorkflowExecution)pJobConfig;
                    if (wfExec.readyToWork)
                    {
                        // We swap to workflow execution mode now instead of doing it next time
                        // The job step is changed. But for some workflow config, that is hard to tell.
                        UpdateCtrlLayout(false);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Public method to allow external processes to tell this panel to execute
        /// the currently live and configured step if permissions allow.
        /// </summary>
        public void RunCurrentStep()
        {
            try
            {
                IJTXWorkflowExecution wfExec = GetWFExec();
                // Reset before every run, so it never holds a value from an earlier call.
                m_lLastStepExecuted = -1;
                if (wfExec.StepsComplete())
                {
                    Message(Resources.WorkflowCompleted);
                    return;
                }

                int stepID = GetCurrentStep();
                // GetCurrentStep returns 0 when there is nothing to run, and -1 when more than one
                // step is current and one must be selected.
                if (stepID == 0)
                    return;
                if (stepID == -1)
                {
                    Message(Resources.SelectOneStep);
                    return;
                }

                
                IJTXWorkflowExecution3 wfExec3 = (IJTXWorkflowExecution3) wfExec;

                //Verify the ready to work flag before allow executing step
                wfExec3.RunStepChecks(stepID, false);

                //execute the step in unattended mode or not
                wfExec3.RunStep(stepID, false, m_bUnattendedMode, false, this);

                //Update the permissions in the toolbar: a step that waits for its check stays current
                m_bCanExecuteCurrent = CanExecuteCurrent(m_jobCache.CachedJob);
                m_bCanAutoRunCurrent = CanAutoRunCurrent(m_jobCache.CachedJob);
                m_bCanCheckCurrent = CanCheckCurrent(m_jobCache.CachedJob);
                m_bCanStartCurrent = CanStartCurrent(m_jobCache.CachedJob);
            }
            catch (Exception ex)
            {
                // Every failure is logged with its stack trace before it is shown to the user.
                m_pDatabase.LogMessage((int)eJTXLogEventCategory.jtxLogEventCategoryInfo, (int)eJTXLogEventErrorType.jtxLogconfigurationExecStepEx, "Failed to execute the current step: " + ex.StackTrace );

                if (ex is System.Runtime.InteropServices.COMException)
                {
                    System.Runtime.InteropServices.COMException comEx = (System.Runtime.InteropServices.COMException) ex;
                    if (comEx != null)
                    {
                        // Known JTX error codes are turned into specific messages; any other error
                        // shows the generic execution error.
                        if (comEx.ErrorCode == (int) eJTXErrorCodes.jtxErrorExecuteStepCalledOnInapplicableStep)
                        {
                            Message(Resources.NotDesktopStep);
                        }
                        else if (comEx.ErrorCode == (int) eJTXErrorCodes.jtxErrorCanNotWorkStepBeforeDependent)
                        {
                            Message(Resources.StepDependOnStep);
                        }
                        else if (comEx.ErrorCode == (int) eJTXErrorCodes.jtxErrorCanNotWorkThisJobYet)
                        {
                            // For this code the COM message itself is shown, not a resource
                            // string.
                            Message(comEx.Message);
                        }
                        else if (comEx.ErrorCode == (int) eJTXErrorCodes.jtxErrorJobIsNotYours)
                        {
                            Message(Resources.StepNotYours);
                        }
                        else if (comEx.ErrorCode == (int) eJTXErrorCodes.jtxErrorRequiresMemberToBeInGroup)
                        {
                            Message(Resources.StepAssignedToGroup);
                        }
                        else
                        {
                            MessageBox.Show(Resources.StepExecError + " " + ex.Message, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
					}
                    else
					{
						MessageBox.Show(Resources.StepExecError + " " + ex.Message, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					}
                }
				else
				{
					MessageBox.Show(Resources.StepExecError + " " + ex.Message, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				}
			}
            finally
            {
                //	Restore the correct cursor
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Public method to allow external processes to tell this panel to execute
        /// the currently live and configured step if permissions allow.
        /// Execute the current step in unattended mode.
        /// </summary>
        public void AutoRunCurrentStep()
        {
            // The unattended flag only applies to this one call; if RunCurrentStep throws, the
            // flag stays true because there is no finally.
            m_bUnattendedMode = true;
            RunCurrentStep();
            m_bUnattendedMode = false;
        }


        /// <summary>
        /// Public method to allow external processes to tell this panel to mark
        /// the currently active step as 'done' if permissions allow.
        /// </summary>
        public void CheckCurrentStep()
        {
            bool bCheckProceduralStep = true;
            if (ConfigurationCache.ConfirmProceduralStepCheck)
            {

                // Defaults to No (Button2) so that pressing Enter does not check off the step.
                bCheckProceduralStep = MessageBox.Show(this, Resources.ConfirmCheckProceduralStep, Resources.ConfirmCheckProceduralStepCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes;

            }
            if (bCheckProceduralStep)
            {
                //If it's a procedural step, mark the step as complete
                IJTXWorkflowExecution wfExec = GetWFExec();
                if (wfExec.StepsComplete())
                {
                    Message(Resources.WorkflowCompleted);
                    return;
                }

                int stepID = GetCurrentStep();
                if (stepID == 0)
                    return;
                if (stepID == -1)
                {
                    MessageBox.Show(Resources.SelectOneStep);
                    return;
                }
                else
                {
                    try
                    {
                        IJTXWorkflowExecution3 wfExec3 = (IJTXWorkflowExecution3)wfExec;
                        // The true argument runs the checks and RunStep in check (mark done) mode,
                        // not execute mode.
                        wfExec3.RunStepChecks(stepID, true);

                        //Call the RunStep with check = true parameter
                        wfExec3.RunStep(stepID, true, false, false, this);

                        //Update the current steps for the active toolbar
                        UpdateCurrentStepsForToolbar(m_jobCache.CachedJob);

                        //Update the permissions in the toolbar
                        m_bCanExecuteCurrent = CanExecuteCurrent(m_jobCache.CachedJob);
                        // All four permissions are computed again because checking a step moves
                        // the workflow to the next step.
                        m_bCanAutoRunCurrent = CanAutoRunCurrent(m_jobCache.CachedJob);
                        m_bCanCheckCurrent = CanCheckCurrent(m_jobCache.CachedJob);
                        m_bCanStartCurrent = CanStartCurrent(m_jobCache.CachedJob);
                    }
                    catch (Exception ex)
                    {
                        if (ex is System.Runtime.InteropServices.COMException)
                        {
                            System.Runtime.InteropServices.COMException comEx = (System.Runtime.InteropServices.COMException)ex;
                            if (comEx != null)
                            {  
                                // Checking has its own error for skipping a mandatory step; in
                                // this method the job-dependency code maps to StepDependOnJob.
                                if (comEx.ErrorCode == (int)eJTXErrorCodes.jtxErrorAttemptToSkipMandatoryStep)
                                {
                                    Message(Resources.StepNotSkip);
                                }
                                else if (comEx.ErrorCode == (int)eJTXErrorCodes.jtxErrorCanNotWorkStepBeforeDependent)
                                {
                                    Message(Resources.StepDependOnStep);
                                }
                                else if (comEx.ErrorCode == (int)eJTXErrorCodes.jtxErrorCanNotWorkThisJobYet)
                                {
                                    Message(Resources.StepDependOnJob);
                                }
                                else if (comEx.ErrorCode == (int)eJTXErrorCodes.jtxErrorJobIsNotYours)
                                {
                                    Message(Resources.StepNotYours);
                                }
                                else if (comEx.ErrorCode == (int)eJTXErrorCodes.jtxErrorRequiresMemberToBeInGroup)
                                {
                                    Message(Resources.StepAssignedToGroup);
                                }
                                else
                                {
                                    MessageBox.Show(string.Format(Resources.WorkflowPanelCheckError, ex.Message), Resources.Error);
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show(string.Format(Resources.WorkflowPanelCheckError, ex.Message), Resources.Error);
                        }
                    }
                }
                	
            }
        }


        /// <summary>
        /// Public method to allow external processes to tell this panel to 'start'
        /// the receiving step.  This enables Pause/Resume functionality for synchronous
        /// steps and allows the system to track how long the user spends in any given step.
        /// </summary>
        public void MarkCurrentStepAsStarted()
        {
            // GetCurrentStep returns 0 when no step is current, and -1 when several are current
            // and one must be selected.
            int stepID = GetCurrentStep();
            if (stepID == 0)
                return;
            if (stepID == -1)
            {
                Message(Resources.SelectOneStep);
                return;
            }

            IJTXWorkflowExecution pWorkflowExec = m_jobCache.CachedJob as IJTXWorkflowExecution;
            IJTXWorkflowConfiguration pWFConfig = m_jobCache.CachedJob as IJTXWorkflowConfiguration;
            IJTXStep2 step = pWFConfig.GetStep(stepID) as IJTXStep2;
            IJTXStepType stepType = step as IJTXStepType;
            IJTXJobDependencies jobDependencies = m_pDatabase.JobManager as IJTXJobDependencies;

            //Make sure the user can start steps
            if (pWorkflowExec.CanWorkStep(stepID) == false)
            {
                Message(Resources.StepDependOnStep);
                return;
            }
            // The job must pass the step, status and stage dependency checks in that order; the
            // first one that fails stops the start.
            if (jobDependencies.CanWorkJob(m_jobCache.CachedJob.ID, jtxDependencyType.jtxStepDependent, stepID) == false)
            {
                Message(Resources.StepDependOnJob);
                return;
            }
            // The status check is skipped when the job has no status.
            if (m_jobCache.CachedJob.Status != null && 
                jobDependencies.CanWorkJob(m_jobCache.CachedJob.ID, jtxDependencyType.jtxStatusDependent, m_jobCache.CachedJob.Status.ID) == false)
            {
                Message(Resources.StepDependOnJob);
                return;
            }
            if (jobDependencies.CanWorkJob(m_jobCache.CachedJob.ID, jtxDependencyType.jtxStageDependent, (int)m_jobCache.CachedJob.Stage) == false)
            {
                Message(Resources.StepDependOnJob);
                return;
            }

            //Call the method on the step, update local permissions
            step.HasBeenStarted = true;
            // Once the step has started it cannot be started again, so the permission is cleared
            // at once.
            m_bCanStartCurrent = false;

            //Log the properties about the action and wake any listeners
            IPropertySet pPropSet = new PropertySet();
            string sStepName = stepType.Name + " (" + step.StepID.ToString() + ")";
            pPropSet.SetProperty("[STEP]", sStepName);


            JobUtilities.LogJobAction(m_pDatabase, m_jobCache.CachedJob, Constants.ACTTYPE_STEP_STARTED, "", pPropSet);                    
            JobUtilities.SendNotification(Constants.NOTIF_STEP_STARTED, m_pDatabase, m_jobCache.CachedJob, pPropSet);
        }

        
        #endregion

        //Method to publicly expose the current step names for the toolbars' consumption
        public List<string> GetCurrentStepNames()
        {
            // Returns the stored list itself, not a copy, so callers can change it.
            return m_pCurrentStepNames;
        }
    }
}
