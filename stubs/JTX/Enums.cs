// Stand-in for the job-tracking library's enumerations, error codes and named constants.
namespace ESRI.ArcGIS.JTX
{
	public enum jtxAssignmentType { jtxATNone = 0, jtxAssignmentTypeUnassigned = 0, jtxATUserName = 1, jtxATGroupName = 2 }

	public enum jtxExecutionType
	{
		jtxExecuteModeNone = 0,
		jtxExecutionTypeExecutable = 1, jtxExecutionTypeExecutableAction = 1,
		jtxExecutionTypeProgrammatic = 2,
		jtxExecutionTypeProcedural = 3, jtxExecuteOutside = 3,
		jtxExecutionTypeQuestion = 4,
		jtxExecutionTypeFile = 5,
		jtxExecutionTypeURL = 6
	}

	public enum jtxStepTypeIndicator
	{
		jtxStepTypeIndicatorStandard = 0, jtxStepTypeIndicatorTerminator = 1, jtxStepTypeIndicatorDecision = 2,
		jtxStepTypeIndicatorDocument = 3, jtxStepTypeIndicatorDatabase = 4
	}

	public enum jtxJobStage
	{
		jtxJobStageCreated = 1, jtxJobStageRevisionAndReview = 2, jtxJobStageQAQA = 3,
		jtxJobStageComplete = 4, jtxJobCompleted = 4, jtxJobStageClosed = 5, jtxJobStageDisabled = 6
	}

	public enum jtxDependencyType { jtxStepDependent = 1, jtxStatusDependent = 2, jtxStageDependent = 3 }

	public enum jtxLogLevel { jtxLogLevelMessage = 3, jtxLogLevelEntrance = 5 }

	public enum jtxLogFacility { jtxLogFacilityApp = 1 }

	public enum eJTXLogEventCategory { jtxLogEventCategoryInfo = 1 }

	public enum eJTXLogEventErrorType { jtxLogconfigurationExecStepEx = 301 }

	public enum eJTXErrorCodes
	{
		jtxErrorJobIsNotYours = unchecked((int)0x80045001),
		jtxErrorRequiresMemberToBeInGroup = unchecked((int)0x80045002),
		jtxErrorCanNotWorkStepBeforeDependent = unchecked((int)0x80045003),
		jtxErrorCanNotWorkThisJobYet = unchecked((int)0x80045004),
		jtxErrorAttemptToSkipMandatoryStep = unchecked((int)0x80045005),
		jtxErrorExecuteStepCalledOnInapplicableStep = unchecked((int)0x80045006)
	}

	public enum eJTXWorkflowValidationResultCodes
	{
		jtxworkflowvalidResultOK = 0, jtxworkflowvalidResultMultipleStart = 1, jtxworkflowvalidResultMultipleEnd = 2,
		jtxworkflowvalidResultFloatingSteps = 3, jtxworkflowvalidResultLoopToSelf = 4, jtxworkflowvalidResultNoStartStep = 5,
		jtxworkflowvalidResultNoEndStep = 6, jtxworkflowvalidResultStepsFailed = 7
	}
}

namespace ESRI.ArcGIS.JTX.Utilities
{
	public static class Constants
	{
		public const string ACTTYPE_ASSIGN_STEP = "AssignStep";
		public const string ACTTYPE_COMMIT_WORKFLOW = "CommitWorkflow";
		public const string ACTTYPE_STEP_STARTED = "StepStarted";
		public const string ACTTYPE_UPDATE_WORKFLOW = "UpdateWorkflow";
		public const string NOTIF_STEP_ASSIGNED = "StepAssigned";
		public const string NOTIF_STEP_STARTED = "StepStarted";
		public const string NOTIF_WORKFLOW_COMMITTED = "WorkflowCommitted";
		public const string NOTIF_WORKFLOW_UPDATED = "WorkflowUpdated";
		public const string PRIV_ASSIGN_ANY_STEP = "AssignAnyStep";
		public const string PRIV_GROUP_STEP_ASSIGN = "GroupStepAssign";
		public const string PRIV_INDIVIDUAL_STEP_ASSIGN = "IndividualStepAssign";
		public const string PRIV_MANAGE_WORKFLOW = "ManageWorkflow";
		public const string JTX_TABLE_JOB_BLOB = "JOB_LAYOUTS";
		public const string JTX_TABLE_JOB_TYPE_BLOB = "JOB_TYPE_LAYOUTS";
		public const string FIELD_JOB_BLOB = "LAYOUT";
		public const string FIELD_JOBTYPE_BLOB = "LAYOUT";
	}
}
