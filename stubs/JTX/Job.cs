// Stand-in for the job-tracking library's jobs, job manager, workflow engine and job utilities.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.JTX.Utilities;

namespace ESRI.ArcGIS.JTX
{
	public class JTXExecuteInfo : IJTXExecuteInfo2
	{
		public int ReturnCode { get; internal set; }
		public bool ThrewError { get; internal set; }
		public string ErrorDescription { get; internal set; }
		public byte[] FileResult { get; internal set; }
		public string FileName { get; internal set; }
	}

	public class JTXJobHold : IJTXJobHold
	{
		public int ID { get; internal set; }
		public int JobID { get; internal set; }
		public string Comment { get; internal set; }
	}

	public class JTXJobDependency : IJTXJobDependency
	{
		public int JobID { get; internal set; }
		public int DepJobID { get; internal set; }
		public jtxDependencyType HeldOnType { get; internal set; }
		public int HeldOnValue { get; internal set; }
	}

	/// <summary>A job: a copy of its job type's workflow, worked by the engine.</summary>
	public class JTXJob : JTXWorkflowConfig, IJTXJob2, IJTXJobHolds, IJTXWorkflowExecution3, IJTXJobWorkflowConfiguration
	{
		private const int E_FAIL = unchecked((int)0x80004005);
		internal int m_lStatusID;

		internal JTXJob(JTXDatabase db) : base(db) { }

		public jtxAssignmentType AssignedType { get; set; }
		private string m_sAssignedTo = "";
		public string AssignedTo { get { return m_sAssignedTo; } set { m_sAssignedTo = value ?? ""; } }
		public jtxJobStage Stage { get; internal set; }

		public IJTXStatus Status
		{
			get { return m_db.Config.GetStatusByID(m_lStatusID); }
			set { m_lStatusID = value == null ? 0 : value.ID; }
		}

		/// <summary>Writes the job's name, assignment, stage and status.</summary>
		public void Store()
		{
			JTXJob j = (JTXJob)m_stored;
			j.Name = Name;
			j.AssignedType = AssignedType;
			j.AssignedTo = AssignedTo;
			j.Stage = Stage;
			j.m_lStatusID = m_lStatusID;
		}

		private void Persist()
		{
			SaveModel();
			Store();
		}

		public void LogJobAction(IJTXActivityType pActivityType, IPropertySet pProperties, string sComment)
		{
			m_db.History.Add(new JTXHistoryEntry { JobID = ID, ActivityType = pActivityType.Name, Message = JTXDatabase.Expand(pActivityType.Message, this, pProperties), Comment = sComment ?? "", User = m_db.CurrentUserName, When = DateTime.Now });
		}

		public IJTXJobHoldSet GetHolds() { return new JTXJobHoldSet(m_db.Jobs.m_holds.FindAll(h => h.JobID == ID)); }

		public IJTXJobHold AddHold(string sComment)
		{
			JTXJobHold h = new JTXJobHold { ID = m_db.NewID(), JobID = ID, Comment = sComment };
			m_db.Jobs.m_holds.Add(h);
			return h;
		}


		public void SetCurrentStepPercentageComplete(double dPercent)
		{
			if (m_model.Current.Count != 1)
				throw new COMException("The job has no single current step.", E_FAIL);
			m_model.Step(m_model.Current[0]).StepPercComplete = dPercent;
			Persist();
		}

		#region Engine

		public bool readyToWork { get { return m_model.Ready; } }
		public bool StepsComplete() { return m_model.Ready && m_model.Current.Count == 0; }
		public int[] GetCurrentSteps() { return m_model.Current.ToArray(); }

		/// <summary>The current steps and every step a path leads to from them.</summary>
		public int[] StepsInPlay()
		{
			if (!m_model.Ready)
				return GetAllSteps();
			HashSet<int> inPlay = new HashSet<int>(m_model.Current);
			Queue<int> queue = new Queue<int>(m_model.Current);
			while (queue.Count > 0)
				foreach (int n in GetAllNextSteps(queue.Dequeue()))
					if (inPlay.Add(n))
						queue.Enqueue(n);
			return inPlay.ToArray();
		}

		/// <summary>The paths a step may leave by: those of its last return code, else the default ones, else all.</summary>
		private List<JTXPath> Options(JTXStep s)
		{
			List<JTXPath> all = PathsFrom(s.StepID).ToList();
			if (s.m_lLastReturnCode == int.MinValue)
				return all;
			List<JTXPath> chosen = all.FindAll(p => p.ReturnCode == s.m_lLastReturnCode);
			if (chosen.Count == 0)
				chosen = all.FindAll(p => p.ReturnCode == DefaultReturnCode);
			return chosen.Count > 0 ? chosen : all;
		}

		public int[] QueryPathOptions(int lStepID)
		{
			JTXStep s = m_model.Step(lStepID);
			return s == null ? new int[0] : Options(s).Select(p => p.DestStepID).Distinct().ToArray();
		}

		/// <summary>A current step cannot be worked while an unfinished current step nearer the start still leads to it.</summary>
		public bool CanWorkStep(int lStepID)
		{
			if (!m_model.Current.Contains(lStepID))
				return false;
			Dictionary<int, int> depth = Distances(GetFirstStep());
			foreach (int c in m_model.Current)
				if (c != lStepID && !m_model.Step(c).HasBeenExecuted && Distances(c).ContainsKey(lStepID) &&
					depth.ContainsKey(c) && depth.ContainsKey(lStepID) && depth[c] < depth[lStepID])
					return false;
			return true;
		}

		private Dictionary<int, int> Distances(int lFrom)
		{
			Dictionary<int, int> dist = new Dictionary<int, int> { { lFrom, 0 } };
			Queue<int> queue = new Queue<int>(new[] { lFrom });
			while (queue.Count > 0)
			{
				int n = queue.Dequeue();
				foreach (int next in GetAllNextSteps(n))
					if (!dist.ContainsKey(next))
					{
						dist[next] = dist[n] + 1;
						queue.Enqueue(next);
					}
			}
			return dist;
		}

		private static COMException Refuse(eJTXErrorCodes eCode, string sMessage) { return new COMException(sMessage, (int)eCode); }

		private void CheckAssignment(jtxAssignmentType eType, string sTo, string sWhat)
		{
			string sUser = m_db.CurrentUserName;
			if (eType == jtxAssignmentType.jtxATUserName && !JTXConfiguration.Same(sTo, sUser))
				throw Refuse(eJTXErrorCodes.jtxErrorJobIsNotYours, sWhat + " is assigned to " + sTo + ".");
			if (eType == jtxAssignmentType.jtxATGroupName)
			{
				IJTXUserGroup g = m_db.Config.GetUserGroup(sTo);
				if (g == null || !g.Users.Any(u => JTXConfiguration.Same(u.UserName, sUser)))
					throw Refuse(eJTXErrorCodes.jtxErrorRequiresMemberToBeInGroup, sWhat + " is assigned to group " + sTo + ".");
			}
		}

		public void RunStepChecks(int lStepID, bool bCheck)
		{
			JTXStep s = m_model.Step(lStepID);
			if (!m_model.Ready || s == null || !m_model.Current.Contains(lStepID))
				throw new COMException("Step " + lStepID + " is not a current step of job " + ID + ".", E_FAIL);
			CheckAssignment(AssignedType, AssignedTo, "The job");
			CheckAssignment(s.AssignedType, s.AssignedTo, "The step");
			if (!CanWorkStep(lStepID))
				throw Refuse(eJTXErrorCodes.jtxErrorCanNotWorkStepBeforeDependent, "Step " + lStepID + " depends on a step that is not done.");
			List<IJTXJobDependency> deps = m_db.Jobs.Blocking(ID, jtxDependencyType.jtxStepDependent, lStepID);
			if (Status != null)
				deps.AddRange(m_db.Jobs.Blocking(ID, jtxDependencyType.jtxStatusDependent, m_lStatusID));
			deps.AddRange(m_db.Jobs.Blocking(ID, jtxDependencyType.jtxStageDependent, (int)Stage));
			if (deps.Count > 0)
				throw Refuse(eJTXErrorCodes.jtxErrorCanNotWorkThisJobYet, "Job " + ID + " waits for job(s) " + string.Join(", ", deps.Select(d => d.DepJobID).Distinct()) + ".");
			jtxExecutionType eType = ((IJTXStepType)s).ExecutionType;
			if (bCheck && !s.CanSkip && !s.HasBeenExecuted && eType != jtxExecutionType.jtxExecuteOutside)
				throw Refuse(eJTXErrorCodes.jtxErrorAttemptToSkipMandatoryStep, "Step " + lStepID + " must be run before it is marked done.");
			if (!bCheck && eType != jtxExecutionType.jtxExecutionTypeExecutable && eType != jtxExecutionType.jtxExecutionTypeFile && eType != jtxExecutionType.jtxExecutionTypeURL)
				throw Refuse(eJTXErrorCodes.jtxErrorExecuteStepCalledOnInapplicableStep, "Step " + lStepID + " cannot be run here.");
		}

		public void RunStep(int lStepID, bool bCheck, bool bUnattended, bool bRunChecks, IJTXWorkflowExecutionCaller pCaller)
		{
			if (bRunChecks)
				RunStepChecks(lStepID, bCheck);
			JTXStep s = m_model.Step(lStepID);
			if (s == null)
				throw new COMException("No step " + lStepID + ".", E_FAIL);
			if (!bCheck)
			{
				if (pCaller != null)
					pCaller.StepExecutionStarting(this, lStepID);
				s.m_bStarted = true;
				JTXExecuteInfo info = Execute(s);
				if (pCaller != null)
					pCaller.StepExecutionComplete(this, lStepID, info);
				if (info.ThrewError)
				{
					Persist();
					return;
				}
				s.m_lLastReturnCode = info.ReturnCode;
			}
			s.HasBeenExecuted = true;
			// A self-check step waits, once run, for the user to check it: the job changed, its workflow did not move.
			if (!bCheck && s.SelfCheck)
			{
				Persist();
				if (pCaller != null)
					pCaller.JobUpdated(ID);
			}
			else
				MoveOn(s, pCaller, bUnattended && !bCheck);
			// An unattended run asks for default paths only and goes on into a next step that runs by itself.
			if (bUnattended && !bCheck && !s.SelfCheck && m_model.Current.Count == 1 && m_model.Current[0] != lStepID && m_model.Step(m_model.Current[0]).AutoRun)
				RunStep(m_model.Current[0], false, true, true, pCaller);
		}

		/// <summary>Executable steps run their program with the arguments as one command line and wait for its exit code; file steps return the file; URL steps open it.</summary>
		private JTXExecuteInfo Execute(JTXStep s)
		{
			JTXExecuteInfo info = new JTXExecuteInfo();
			IJTXStepType t = s;
			try
			{
				if (t.ExecutionType == jtxExecutionType.jtxExecutionTypeExecutable)
				{
					string sArgs = string.Join(" ", t.Arguments ?? new object[0]);
					using (Process p = Process.Start(new ProcessStartInfo(t.ProgramCalled, sArgs) { UseShellExecute = false }))
					{
						p.WaitForExit();
						info.ReturnCode = p.ExitCode;
					}
				}
				else if (t.ExecutionType == jtxExecutionType.jtxExecutionTypeFile)
				{
					info.FileResult = File.ReadAllBytes(t.ProgramCalled);
					info.FileName = System.IO.Path.GetFileName(t.ProgramCalled);
				}
				else if (t.ExecutionType == jtxExecutionType.jtxExecutionTypeURL)
				{
					using (Process.Start(new ProcessStartInfo(t.ProgramCalled) { UseShellExecute = true })) { }
				}
			}
			catch (Exception ex)
			{
				info.ThrewError = true;
				info.ErrorDescription = ex.Message;
			}
			return info;
		}

		/// <summary>Leaves a finished step by its paths; asks the caller when several lead on.</summary>
		private void MoveOn(JTXStep s, IJTXWorkflowExecutionCaller pCaller, bool bDefaultsOnly)
		{
			List<JTXPath> options = Options(s);
			List<int> targets = options.Select(p => p.DestStepID).Distinct().ToList();
			List<int> next = new List<int>();
			if (s.CanSpawnConcurrency && targets.Count > 0)
			{
				int[] codes = options.Select(p => p.ReturnCode).Distinct().ToArray();
				int lCode = codes.Length == 1 ? codes[0] : Ask(pCaller, s, bDefaultsOnly);
				next = options.Where(p => p.ReturnCode == lCode).Select(p => p.DestStepID).Distinct().ToList();
			}
			else if (targets.Count == 1)
				next.Add(targets[0]);
			else if (targets.Count > 1)
			{
				int lStep = Ask(pCaller, s, bDefaultsOnly);
				if (targets.Contains(lStep))
					next.Add(lStep);
			}
			if (targets.Count > 0 && next.Count == 0)
			{
				Updated(pCaller);
				return;
			}
			m_model.Current.Remove(s.StepID);
			bool bInvalidated = false;
			foreach (int n in next)
				bInvalidated |= Enter(n, options.Find(p => p.DestStepID == n), true);
			bool bDone = m_model.Current.Count == 0;
			if (bDone)
				Stage = jtxJobStage.jtxJobStageComplete;
			Updated(pCaller, bInvalidated);
			if (bDone && pCaller != null)
			{
				pCaller.JobWorkflowCompleted(this);
				pCaller.JobClosed(ID);
			}
		}

		private int Ask(IJTXWorkflowExecutionCaller pCaller, JTXStep s, bool bDefaultsOnly)
		{
			return pCaller == null ? -1 : pCaller.AskNextSteps(this, s.StepID, bDefaultsOnly);
		}

		/// <summary>Stores the job and tells the caller; bInvalidated when the job's own record (assignment, status) changed.</summary>
		private void Updated(IJTXWorkflowExecutionCaller pCaller, bool bInvalidated = false)
		{
			Persist();
			if (pCaller != null)
			{
				pCaller.JobWorkflowUpdated(this);
				if (bInvalidated)
					pCaller.JobInvalidated(ID);
			}
		}

		/// <summary>Makes a step current; the path taken, else the step, assigns the job and sets its status. True when that changed the job's assignment or status.</summary>
		private bool Enter(int lStepID, JTXPath pVia, bool bSetStatus)
		{
			string sBefore = AssignedType + " " + AssignedTo + " " + m_lStatusID;
			JTXStep t = m_model.Step(lStepID);
			t.HasBeenExecuted = false;
			t.m_bStarted = false;
			t.m_lLastReturnCode = int.MinValue;
			t.StepPercComplete = t.DefaultPercComplete;
			if (!m_model.Current.Contains(lStepID))
				m_model.Current.Add(lStepID);
			if (pVia != null && pVia.AssignedType != jtxAssignmentType.jtxATNone)
			{
				AssignedType = pVia.AssignedType;
				AssignedTo = pVia.AssignedTo;
			}
			else if (t.AssignedType != jtxAssignmentType.jtxATNone)
			{
				AssignedType = t.AssignedType;
				AssignedTo = t.AssignedTo;
			}
			if (bSetStatus)
			{
				int lStatus = pVia != null && m_db.Config.GetStatusByID(pVia.StatusID) != null ? pVia.StatusID : t.StatusID;
				if (m_db.Config.GetStatusByID(lStatus) != null)
					m_lStatusID = lStatus;
			}
			return sBefore != AssignedType + " " + AssignedTo + " " + m_lStatusID;
		}

		/// <summary>Commits the workflow: the first step becomes current and the job is worked.</summary>
		public void SetReadyToWork()
		{
			int lFirst = GetFirstStep();
			if (lFirst == 0)
				throw new COMException("The workflow of job " + ID + " has no steps.", E_FAIL);
			foreach (JTXStep s in m_model.Steps)
			{
				s.HasBeenExecuted = false;
				s.m_bStarted = false;
			}
			m_model.Current.Clear();
			m_model.Ready = true;
			Stage = jtxJobStage.jtxJobStageRevisionAndReview;
			Enter(lFirst, null, false);
			Persist();
		}

		public void SetAsCurrentStep(int lStepID, IJTXWorkflowExecutionCaller pCaller)
		{
			if (!m_model.Ready || m_model.Step(lStepID) == null)
				throw new COMException("Step " + lStepID + " cannot be made current.", E_FAIL);
			m_model.Current.Clear();
			bool bInvalidated = Enter(lStepID, null, true);
			Stage = jtxJobStage.jtxJobStageRevisionAndReview;
			Updated(pCaller, bInvalidated);
		}

		#endregion
	}

	public class JTXJobManager : IJTXJobManager, IJTXJobDependencies
	{
		private readonly JTXDatabase m_db;
		private readonly Dictionary<int, JTXJob> m_jobs = new Dictionary<int, JTXJob>();
		private readonly List<JTXJobDependency> m_dependencies = new List<JTXJobDependency>();
		internal readonly List<JTXJobHold> m_holds = new List<JTXJobHold>();
		private int m_iNextJobID = 1;

		internal JTXJobManager(JTXDatabase db) { m_db = db; }

		/// <summary>The job as last stored: a new copy each time, as a database read gives.</summary>
		public IJTXJob GetJob(int lJobID)
		{
			JTXJob j;
			return m_jobs.TryGetValue(lJobID, out j) ? (JTXJob)j.LoadCopy() : null;
		}

		/// <summary>A new job with a copy of the job type's saved workflow and stored layout.</summary>
		public JTXJob CreateJob(IJTXJobType pJobType, string sName)
		{
			JTXWorkflow def = m_db.m_definitions[pJobType.ID];
			JTXJob j = new JTXJob(m_db) { ID = m_iNextJobID++, Name = sName, Stage = jtxJobStage.jtxJobStageCreated };
			j.m_model = def.m_model.Copy(j);
			j.m_model.Ready = false;
			j.m_model.Current.Clear();
			m_jobs[j.ID] = j;
			string sLayout = m_db.ReadLayout(Constants.JTX_TABLE_JOB_TYPE_BLOB, pJobType.ID);
			if (sLayout != null)
				m_db.StoreLayout(Constants.JTX_TABLE_JOB_BLOB, j.ID, sLayout);
			return (JTXJob)GetJob(j.ID);
		}

		/// <summary>Job lJobID cannot be worked at (eType, lValue) until job lDepJobID is complete or closed.</summary>
		public IJTXJobDependency AddDependency(int lJobID, int lDepJobID, jtxDependencyType eType, int lValue)
		{
			JTXJobDependency d = new JTXJobDependency { JobID = lJobID, DepJobID = lDepJobID, HeldOnType = eType, HeldOnValue = lValue };
			m_dependencies.Add(d);
			return d;
		}

		public bool CanWorkJob(int lJobID, jtxDependencyType eType, int lValue) { return Blocking(lJobID, eType, lValue).Count == 0; }

		internal List<IJTXJobDependency> Blocking(int lJobID, jtxDependencyType eType, int lValue)
		{
			return new List<IJTXJobDependency>(m_dependencies.FindAll(d => d.JobID == lJobID && d.HeldOnType == eType && d.HeldOnValue == lValue &&
				m_jobs.ContainsKey(d.DepJobID) && m_jobs[d.DepJobID].Stage != jtxJobStage.jtxJobStageComplete && m_jobs[d.DepJobID].Stage != jtxJobStage.jtxJobStageClosed));
		}
	}
}

namespace ESRI.ArcGIS.JTX.Utilities
{
	public static class JobUtilities
	{
		/// <summary>Records a history entry when the activity type is configured.</summary>
		public static void LogJobAction(IJTXDatabase pDatabase, IJTXJob pJob, string sActivityType, string sComment, IPropertySet pProperties)
		{
			IJTXActivityType t = pDatabase.ConfigurationManager.GetActivityType(sActivityType);
			if (t != null)
				pJob.LogJobAction(t, pProperties, sComment);
		}

		/// <summary>Records (does not send) a notification when its type is configured.</summary>
		public static void SendNotification(string sNotificationType, IJTXDatabase pDatabase, IJTXJob pJob, IPropertySet pProperties)
		{
			IJTXNotificationType t = pDatabase.ConfigurationManager.GetNotificationType(sNotificationType);
			// The library's SendNotification sends the notification by email. This stub sends
			// nothing: it only adds the notice to the database's notification list, with the job's
			// assignee as recipient.
			if (t != null)
				((JTXDatabase)pDatabase).Notifications.Add(new JTXNotice { JobID = pJob.ID, NotificationType = t.Name, Subject = JTXDatabase.Expand(t.Subject, pJob, pProperties), Recipient = pJob.AssignedTo });
		}

		/// <summary>Sets the job's status to that of its first current step that has one.</summary>
		public static void UpdateStatusOfJob(IJTXDatabase pDatabase, IJTXJob pJob, bool bStore)
		{
			IJTXWorkflowConfiguration pConfig = (IJTXWorkflowConfiguration)pJob;
			foreach (int lStepID in ((IJTXWorkflowExecution)pJob).GetCurrentSteps())
			{
				IJTXStatus s = pDatabase.ConfigurationManager.GetStatusByID(((IJTXStep3)pConfig.GetStep(lStepID)).StatusID);
				if (s != null)
				{
					pJob.Status = s;
					break;
				}
			}
			if (bStore)
				pJob.Store();
		}
	}
}
