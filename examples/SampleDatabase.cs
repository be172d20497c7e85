/*
 * Builds an in-memory sample database for the host. Configuration entries come first: users,
 * groups, privileges, statuses, notification and activity types, settings, then step types. The
 * job type adds its steps by those step types' IDs, so they must already exist. The job type is
 * then given paths, a first step and step statuses, saved, and its diagram layout stored. Only
 * after that are jobs created from it, and a second workflow is added last. Results come back
 * through pItems in a fixed order the caller depends on.
 */
using System;
using System.Drawing;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.Utilities;

namespace WorkflowHost
{
	/// <summary>
	/// The small database the host opens: users, groups, statuses, step types of every execution
	/// type, a job type whose workflow has a decision, its stored layout, three jobs made from it and
	/// a workflow. pItems gets the jobs, the job type, the workflow, jobs 1 and 2 together, and null
	/// (no job).
	/// </summary>
	public static class SampleDatabase
	{
		/// <summary>
		/// pItems is appended to and never cleared, so the pItems[0] and pItems[1] reads below
		/// assume it arrives empty.
		/// </summary>
		public static JTXDatabase Build(System.Collections.Generic.List<object> pItems)
		{
			JTXDatabase db = new JTXDatabase();
			JTXConfiguration cfg = db.Config;
			// The current user is added under the database's own current-user name. Privileges are
			// granted to that name directly, and also through the Editors group, which contains
			// him.
			string sMe = db.CurrentUserName;
			IJTXUser pMe = cfg.AddUser(sMe, "Current User");
			IJTXUser pAnn = cfg.AddUser("ann", "Ann Editor");
			IJTXUser pBob = cfg.AddUser("bob", "Bob Reviewer");
			cfg.AddGroup("Editors", pMe, pAnn);
			cfg.AddGroup("Reviewers", pBob);
			cfg.Grant("Editors", Constants.PRIV_MANAGE_WORKFLOW);
			cfg.Grant(sMe, Constants.PRIV_ASSIGN_ANY_STEP);
			cfg.Grant(sMe, Constants.PRIV_INDIVIDUAL_STEP_ASSIGN);
			cfg.Grant(sMe, Constants.PRIV_GROUP_STEP_ASSIGN);
			IJTXStatus pCreated = cfg.AddStatus("Created");
			IJTXStatus pWorking = cfg.AddStatus("Working");
			cfg.AddStatus("Review");
			cfg.AddNotificationType(Constants.NOTIF_STEP_ASSIGNED, "Step [STEP] assigned to [CUR_STEP_USER]");
			cfg.AddActivityType(Constants.ACTTYPE_ASSIGN_STEP, "Assigned [STEP] to [CUR_STEP_USER]");
			cfg.AddActivityType(Constants.ACTTYPE_COMMIT_WORKFLOW, "Workflow committed");
			cfg.AddActivityType(Constants.ACTTYPE_UPDATE_WORKFLOW, "Workflow updated");
			cfg.AddActivityType(Constants.ACTTYPE_STEP_STARTED, "Started [STEP]");
			// Stored as a Win32 colour integer in text form. ConfigurationCache parses it back
			// with int.TryParse and falls back to -1 when it is missing or unparsable.
			cfg.SetSetting("WorkflowSelectedStepFillColor", ColorTranslator.ToWin32(Color.Gold).ToString());
			// Settings are plain strings. ConfigurationCache reads them with bool.TryParse, so
			// only text such as "true" or "True" switches a flag on.
			cfg.SetSetting("AutoStatusAssign", "true");
			cfg.SetSetting("UseStepStatusAssign", "true");

			IJTXStepType2 pStart = cfg.AddStepType("Start", jtxExecutionType.jtxExecutionTypeProcedural, jtxStepTypeIndicator.jtxStepTypeIndicatorTerminator, "");
			IJTXStepType2 pEdit = cfg.AddStepType("Edit data", jtxExecutionType.jtxExecutionTypeProcedural, jtxStepTypeIndicator.jtxStepTypeIndicatorStandard, "");
			// The two check variants differ only in the exit status of their shell command: 0 here
			// and 1 on the next line. These match the return values 0 and 1 on the Passed and
			// Failed paths below.
			IJTXStepType2 pPass = cfg.AddStepType("Check data", jtxExecutionType.jtxExecutionTypeExecutable, jtxStepTypeIndicator.jtxStepTypeIndicatorDecision, "/bin/sh", "-c", "\"exit 0\"");
			cfg.AddStepType("Check data (fails)", jtxExecutionType.jtxExecutionTypeExecutable, jtxStepTypeIndicator.jtxStepTypeIndicatorDecision, "/bin/sh", "-c", "\"exit 1\"");
			IJTXStepType2 pFix = cfg.AddStepType("Fix data", jtxExecutionType.jtxExecutionTypeProcedural, jtxStepTypeIndicator.jtxStepTypeIndicatorDocument, "");
			IJTXStepType2 pPublish = cfg.AddStepType("Publish", jtxExecutionType.jtxExecutionTypeProcedural, jtxStepTypeIndicator.jtxStepTypeIndicatorDatabase, "");
			IJTXStepType2 pEnd = cfg.AddStepType("End", jtxExecutionType.jtxExecutionTypeProcedural, jtxStepTypeIndicator.jtxStepTypeIndicatorTerminator, "");
			// This and the last step type are placed in no workflow here; they fill out the set of
			// execution types in the configuration.
			cfg.AddStepType("Export report", jtxExecutionType.jtxExecutionTypeProgrammatic, jtxStepTypeIndicator.jtxStepTypeIndicatorStandard, "");
			IJTXStepType2 pApproved = cfg.AddStepType("Data approved?", jtxExecutionType.jtxExecutionTypeQuestion, jtxStepTypeIndicator.jtxStepTypeIndicatorDecision, "");
			cfg.AddStepType("Open guidelines", jtxExecutionType.jtxExecutionTypeURL, jtxStepTypeIndicator.jtxStepTypeIndicatorDocument, "http://localhost/guidelines");

			JTXJobType pJobType = cfg.AddJobType("Data edit");
			// AddStep returns the step's ID within this job type. The paths, the first step and
			// the layout XML all refer to the step by that ID.
			int iStart = pJobType.AddStep(pStart.ID), iEdit = pJobType.AddStep(pEdit.ID), iCheck = pJobType.AddStep(pPass.ID);
			int iFix = pJobType.AddStep(pFix.ID), iPublish = pJobType.AddStep(pPublish.ID), iEnd = pJobType.AddStep(pEnd.ID);
			pJobType.AddPath(iStart, iEdit, 52204, "");
			pJobType.AddPath(iEdit, iCheck, 52204, "");
			// From the decision step, return value 0 goes to Publish with label "Passed" and 1
			// goes to Fix with label "Failed". The single-exit paths all pass the same value and
			// an empty label.
			pJobType.AddPath(iCheck, iPublish, 0, "Passed");
			pJobType.AddPath(iCheck, iFix, 1, "Failed");
			pJobType.AddPath(iFix, iEnd, 52204, "");
			pJobType.AddPath(iPublish, iEnd, 52204, "");
			pJobType.SetFirstStep(iStart);
			// Committing sets the first step's status; entering "Edit data" sets another, which invalidates the job.
			((IJTXStep3)pJobType.GetStep(iStart)).StatusID = pCreated.ID;
			((IJTXStep3)pJobType.GetStep(iEdit)).StatusID = pWorking.ID;
			pJobType.SaveModel();
			// The layout XML reuses the step IDs from AddStep. Start is placed at Y 420, Edit at
			// 330, Check at 240, Fix and Publish side by side at 140 (X 80 and 320), and End at
			// 40. Each Path call mirrors an AddPath above: default, or the same return value.
			string sLayout = "<Workflow><Steps>"
				+ Step(iStart, 200, 420) + Step(iEdit, 200, 330) + Step(iCheck, 200, 240)
				+ Step(iFix, 80, 140) + Step(iPublish, 320, 140) + Step(iEnd, 200, 40)
				+ "</Steps><Paths>"
				+ Path(iStart, iEdit, null) + Path(iEdit, iCheck, null) + Path(iCheck, iPublish, 0) + Path(iCheck, iFix, 1)
				+ Path(iFix, iEnd, null) + Path(iPublish, iEnd, null)
				+ "</Paths><Annotations><Annotation Label=\"Sample workflow\" Width=\"110\" Height=\"30\"><Coordinates X=\"380\" Y=\"420\"/></Annotation></Annotations></Workflow>";
			// Stored under the job type's ID in the job-type blob table. The review workflow below
			// is stored in the same table under its own ID.
			db.StoreLayout(Constants.JTX_TABLE_JOB_TYPE_BLOB, pJobType.ID, sLayout);

			// The names fix the roles. The first two jobs are assigned to the current user and
			// stored again; "Unassigned job" keeps whatever CreateJob gave it.
			foreach (string sName in new string[] { "Configuring job", "Committed job", "Unassigned job" })
			{
				JTXJob pJob = db.Jobs.CreateJob(pJobType, sName);
				if (sName != "Unassigned job")
				{
					pJob.AssignedType = jtxAssignmentType.jtxATUserName;
					pJob.AssignedTo = sMe;
					pJob.Store();
				}
				pItems.Add(pJob);
			}
			// Index 1 is "Committed job" because the loop above adds the jobs in name order.
			JTXJob pCommitted = (JTXJob)pItems[1];
			// Only this job is made ready to work and has its status recomputed; the first job is
			// left as created and assigned.
			pCommitted.SetReadyToWork();
			JobUtilities.UpdateStatusOfJob(db, pCommitted, true);

			JTXWorkflow pReview = cfg.AddWorkflow("Review");
			// The review workflow is a straight line from Start through the question to End with
			// no return values, so the question step never branches.
			int iFrom = pReview.AddStep(pStart.ID), iAsk = pReview.AddStep(pApproved.ID), iTo = pReview.AddStep(pEnd.ID);
			pReview.AddPath(iFrom, iAsk, 52204, "");
			pReview.AddPath(iAsk, iTo, 52204, "");
			pReview.SaveModel();
			db.StoreLayout(Constants.JTX_TABLE_JOB_TYPE_BLOB, pReview.ID, "<Workflow><Steps>" + Step(iFrom, 200, 240) + Step(iAsk, 200, 140)
				+ Step(iTo, 200, 40) + "</Steps><Paths>" + Path(iFrom, iAsk, null) + Path(iAsk, iTo, null) + "</Paths></Workflow>");
			// The list continues after the three jobs: index 3 holds the job type, 4 the review
			// workflow, 5 a list of jobs 0 and 1, and 6 null.
			pItems.AddRange(new object[] { pJobType, pReview, new System.Collections.Generic.List<IJTXJob> { (IJTXJob)pItems[0], pCommitted }, null });
			return db;
		}

		/// <summary>
		/// Produces one layout step element with a fixed 110 by 50 size. For example, Step(3, 200,
		/// 240) yields StepId="3" with Coordinates X="200" Y="240".
		/// </summary>
		static string Step(int iStepID, int x, int y)
		{
			return "<Step StepId=\"" + iStepID + "\" Width=\"110\" Height=\"50\"><Coordinates X=\"" + x + "\" Y=\"" + y + "\"/></Step>";
		}

		/// <summary>
		/// A null return value marks the path as default. Otherwise exactly one value is listed:
		/// Path(3, 5, 1) yields Default="False" NumRetVals="1" RetVal0="1".
		/// </summary>
		static string Path(int iSrc, int iDes, int? iRetVal)
		{
			return "<Path SrcId=\"" + iSrc + "\" DesId=\"" + iDes + "\">" + (iRetVal == null ? "<Path_Object Default=\"True\"/>"
				: "<Path_Object Default=\"False\" NumRetVals=\"1\" RetVal0=\"" + iRetVal + "\"/>") + "</Path>";
		}
	}
}
