using System;
using System.Collections.Generic;
using System.Drawing;
using ESRI.ArcGIS.JTX;

namespace ESRI.ArcGIS.JTXUI
{
	/// <summary>
	/// Raised when a panel has changed the job it shows.
	/// </summary>
	public delegate void OnJobUpdatedEventHandler(object sender, JobUpdatedEventArgs e);

	/// <summary>
	/// Raised when a job held by the host is no longer valid and must be read again.
	/// </summary>
	public delegate void OnJobInvalidatedEventHandler(object sender, JobInvalidatedEventArgs e);

	public class JobUpdatedEventArgs : EventArgs
	{
	}

	public class JobInvalidatedEventArgs : EventArgs
	{
		private int m_lJobID;

		public JobInvalidatedEventArgs(int lJobID)
		{
			m_lJobID = lJobID;
		}

		public int JobID
		{
			get { return m_lJobID; }
		}
	}

	/// <summary>
	/// The host application's side, as a panel sees it.
	/// </summary>
	public interface IJTXApplication
	{
		IJTXDatabase CurrentDatabase { get; }
		string StatusMessage { get; set; }
		void Suspend();
		void Resume();
	}

	/// <summary>
	/// A panel the host loads to show the selected job.
	/// </summary>
	public interface IJTXJobPanel
	{
		string Name { get; }
		string Caption { get; }
		string Title { get; }
		string Tooltip { get; }
		Image Icon { get; }
		IJTXDatabase Database { get; }
		IJTXApplication Application { get; }
		bool IsVisible { get; }
		bool IsDirty { get; }
		bool CanUndo { get; }
		bool CanRedo { get; }
		bool CanSave { get; }
		void Attach(IJTXApplication ipApplication);
		void SetJob(IJTXJob ipJob);
		void SetJobs(List<IJTXJob> jobs);
		void RefreshJob();
		void Save();
		void Undo();
		void Redo();
		event OnJobUpdatedEventHandler OnJobUpdated;
		event OnJobInvalidatedEventHandler OnJobInvalidated;
	}

	/// <summary>
	/// A panel showing a workflow: a job's, a job type's or a workflow definition's.
	/// </summary>
	public interface IJTXWorkflowPanel
	{
		void SetJobType(IJTXJobType ipJobType);
		void SetWorkflow(IJTXWorkflow ipWorkflow);
		void ReloadWorkflow(IJTXJob ipJob);
		bool PromptSave();
		bool StepsChanged { get; }
		bool CanRunCurrentStep { get; }
		bool CanCheckCurrentStep { get; }
		bool CanStartCurrentStep { get; }
		bool CanAutoRunCurrentStep { get; }
		void RunCurrentStep();
		void AutoRunCurrentStep();
		void CheckCurrentStep();
		void MarkCurrentStepAsStarted();
		void ZoomToCurrentSteps();
		List<IJTXStep> GetCurrentSteps();
		List<string> GetCurrentStepNames();
	}
}
