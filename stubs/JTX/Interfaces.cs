// Stand-in for the job-tracking library's interfaces (database, configuration, workflow, engine, jobs).
using System.Collections.Generic;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.JTX
{
	public interface IJTXSet<T> : IEnumerable<T>
	{
		int Count { get; }
		T this[int index] { get; }
	}

	public interface IJTXUserSet : IJTXSet<IJTXUser> { }
	public interface IJTXUserGroupSet : IJTXSet<IJTXUserGroup> { }
	public interface IJTXPrivilegeSet : IJTXSet<IJTXPrivilege> { }
	public interface IJTXStatusSet : IJTXSet<IJTXStatus> { }
	public interface IJTXNotificationTypeSet : IJTXSet<IJTXNotificationType> { }
	public interface IJTXActivityTypeSet : IJTXSet<IJTXActivityType> { }
	public interface IJTXStepTypeSet : IJTXSet<IJTXStepType> { }
	public interface IJTXStepSet : IJTXSet<IJTXStep> { }
	public interface IJTXJobHoldSet : IJTXSet<IJTXJobHold> { }
	public interface IJTXDatabase
	{
		IJTXConfiguration ConfigurationManager { get; }
		IJTXJobManager JobManager { get; }
		IWorkspace JTXWorkspace { get; }
		string QualifyDatasetName(string sName);
		void LogMessage(int lLevel, int lCode, string sMessage);
		void LogMessage(jtxLogLevel eLevel, int lCode, string sMessage);
	}

	public interface IJTXConfiguration
	{
		IJTXStepTypeSet StepTypes { get; }
		IJTXUserSet Users { get; }
		IJTXUserGroupSet UserGroups { get; }
		IJTXStatusSet Statuses { get; }
		IJTXNotificationTypeSet NotificationTypes { get; }
		IJTXActivityTypeSet ActivityTypes { get; }
		IJTXStepType GetStepTypeByID(int lID);
		IJTXUser GetUser(string sUserName);
		IJTXUserGroup GetUserGroup(string sName);
		IJTXStatus GetStatus(string sName);
		IJTXStatus GetStatusByID(int lID);
		IJTXNotificationType GetNotificationType(string sName);
		IJTXActivityType GetActivityType(string sName);
		/// <summary>A configuration setting by name; null when not set.</summary>
		string GetSetting(string sName);
	}

	public interface IJTXConfigurationEdit : IJTXConfiguration
	{
		IJTXStepType2 CreateStepType();
	}

	public interface IJTXUser
	{
		int ID { get; }
		string UserName { get; }
		string FullName { get; }
		IJTXUserGroupSet Groups { get; }
		/// <summary>The user's own privileges and those of the groups the user belongs to.</summary>
		IJTXPrivilegeSet Privileges { get; }
	}

	public interface IJTXUserGroup
	{
		int ID { get; }
		string Name { get; }
		IJTXUserSet Users { get; }
	}

	public interface IJTXPrivilege { int ID { get; } string Name { get; } }

	public interface IJTXStatus { int ID { get; } string Name { get; } }

	public interface IJTXNotificationType { int ID { get; } string GUID { get; } string Name { get; } string Subject { get; } }

	public interface IJTXActivityType { int ID { get; } string Name { get; } string Message { get; } }

	public interface IJTXStepType
	{
		int ID { get; }
		string Name { get; set; }
		string Description { get; set; }
		jtxExecutionType ExecutionType { get; set; }
		string ProgramCalled { get; set; }
		object[] Arguments { get; set; }
		bool Visible { get; set; }
		void Store();
	}

	public interface IJTXStepType2 : IJTXStepType
	{
		jtxStepTypeIndicator IndicatorShape { get; set; }
	}

	public interface IJTXStep
	{
		int StepID { get; }
		int StepTypeID { get; }
		int CommonID { get; }
		jtxAssignmentType AssignedType { get; set; }
		string AssignedTo { get; set; }
		bool Async { get; set; }
		bool AutoRun { get; set; }
		bool CanSkip { get; set; }
		bool SelfCheck { get; set; }
		bool CanSpawnConcurrency { get; set; }
		bool HasBeenExecuted { get; set; }
		void Store();
	}

	public interface IJTXStep2 : IJTXStep
	{
		bool HasBeenStarted { get; set; }
		double StepPercComplete { get; }
	}

	public interface IJTXStep3 : IJTXStep2
	{
		int StatusID { get; set; }
		string StepName { get; set; }
	}

	public interface IJTXStep4 : IJTXStep3
	{
		double DefaultPercComplete { get; set; }
		string NotificationType { get; set; }
	}

	public interface IJTXPath
	{
		int SourceStepID { get; }
		int DestStepID { get; }
		int ReturnCode { get; }
		string Name { get; }
	}

	public interface IJTXPath2 : IJTXPath
	{
		jtxAssignmentType AssignedType { get; }
		string AssignedTo { get; }
		int StatusID { get; }
	}

	public interface IJTXWorkflowValidationResult
	{
		int resultCode { get; }
		IJTXStepSet stepsFailed { get; }
	}

	public interface IJTXWorkflowConfiguration
	{
		int AddStep(int lStepTypeID);
		IJTXStep GetStep(int lStepID);
		void RemoveStep(int lStepID);
		void AddPath(int lSourceStepID, int lDestStepID, int lReturnCode, string sName);
		void RemovePath(int lSourceStepID, int lDestStepID);
		int[] GetAllSteps();
		int[] GetAllNextSteps(int lStepID);
		int[] GetNextSteps(int lStepID, int lReturnCode);
		int[] GetReturnCodes(int lStepID);
		string GetReturnCodeDescription(int lSourceStepID, int lDestStepID, int lReturnCode);
		int GetFirstStep();
		void Clear();
		void SaveModel();
		IJTXWorkflowValidationResult ValidateWorkflow();
	}

	public interface IJTXWorkflowConfiguration2 : IJTXWorkflowConfiguration
	{
		void AddPath(int lSourceStepID, int lDestStepID, int lReturnCode, string sName, IPropertySet pExtendedProperties);
		IJTXPath GetPath(int lSourceStepID, int lDestStepID);
	}

	public interface IJTXWorkflow { int ID { get; } string Name { get; } }

	public interface IJTXJobType { int ID { get; } string Name { get; } }

	public interface IJTXJobType3 : IJTXJobType
	{
		IJTXWorkflow Workflow { get; }
	}

	public interface IJTXExecuteInfo
	{
		int ReturnCode { get; }
		bool ThrewError { get; }
		string ErrorDescription { get; }
	}

	public interface IJTXExecuteInfo2 : IJTXExecuteInfo
	{
		byte[] FileResult { get; }
		string FileName { get; }
	}

	/// <summary>Called back by the engine while it runs or checks a step.</summary>
	public interface IJTXWorkflowExecutionCaller
	{
		int AskNextSteps(IJTXJob pJob, int currStepID, bool bUseDefaultValuesOnly);
		void JobClosed(int lJobID);
		void JobInvalidated(int lJobID);
		void JobUpdated(int lJobID);
		void JobWorkflowCompleted(IJTXJob pJob);
		void JobWorkflowUpdated(IJTXJob pJob);
		void StepExecutionComplete(IJTXJob pJob, int lStepID, IJTXExecuteInfo ipExecInfo);
		void StepExecutionStarting(IJTXJob pJob, int lStepID);
	}

	public interface IJTXWorkflowExecution
	{
		bool readyToWork { get; }
		bool StepsComplete();
		int[] GetCurrentSteps();
		int[] QueryPathOptions(int lStepID);
		bool CanWorkStep(int lStepID);
	}

	public interface IJTXWorkflowExecution2 : IJTXWorkflowExecution
	{
		int[] StepsInPlay();
	}

	public interface IJTXWorkflowExecution3 : IJTXWorkflowExecution2
	{
		void RunStepChecks(int lStepID, bool bCheck);
		void RunStep(int lStepID, bool bCheck, bool bUnattended, bool bRunChecks, IJTXWorkflowExecutionCaller pCaller);
		void SetAsCurrentStep(int lStepID, IJTXWorkflowExecutionCaller pCaller);
	}

	public interface IJTXJobWorkflowConfiguration
	{
		void SetReadyToWork();
	}

	public interface IJTXJobHold { int ID { get; } string Comment { get; } }

	public interface IJTXJob
	{
		int ID { get; }
		string Name { get; set; }
		jtxAssignmentType AssignedType { get; set; }
		string AssignedTo { get; set; }
		jtxJobStage Stage { get; }
		IJTXStatus Status { get; set; }
		void Store();
		void LogJobAction(IJTXActivityType pActivityType, IPropertySet pProperties, string sComment);
	}

	public interface IJTXJobHolds
	{
		/// <summary>The job's active holds.</summary>
		IJTXJobHoldSet GetHolds();
	}

	public interface IJTXJob2 : IJTXJob
	{
		void SetCurrentStepPercentageComplete(double dPercent);
	}

	public interface IJTXJobManager
	{
		IJTXJob GetJob(int lJobID);
	}

	public interface IJTXJobDependency
	{
		int JobID { get; }
		int DepJobID { get; }
		jtxDependencyType HeldOnType { get; }
		int HeldOnValue { get; }
	}

	public interface IJTXJobDependencySet : IJTXSet<IJTXJobDependency> { }

	public interface IJTXJobDependencies
	{
		bool CanWorkJob(int lJobID, jtxDependencyType eType, int lValue);
	}

	public interface IJTXBlobHelper
	{
		IMemoryBlobStream StringToStream(string sValue);
		string StreamToString(IMemoryBlobStream pStream);
	}
}
