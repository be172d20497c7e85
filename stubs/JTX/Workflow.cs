// Stand-in for the job-tracking library's workflow configuration: steps, paths, validation, workflows and job types.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.JTX
{
	public class JTXPath : IJTXPath2
	{
		public int SourceStepID { get; internal set; }
		public int DestStepID { get; internal set; }
		public int ReturnCode { get; internal set; }
		public string Name { get; internal set; }
		public jtxAssignmentType AssignedType { get; internal set; }
		public string AssignedTo { get; internal set; }
		public int StatusID { get; internal set; }
		internal JTXPath Copy() { return (JTXPath)MemberwiseClone(); }
	}

	/// <summary>A step of a workflow; it also answers for its step type.</summary>
	public class JTXStep : IJTXStep4, IJTXStepType2
	{
		internal JTXWorkflowConfig m_owner;
		internal int m_lTypeID;
		internal int m_lLastReturnCode = int.MinValue;
		internal bool m_bStarted;

		public int StepID { get; internal set; }
		public int CommonID { get; internal set; }
		public jtxAssignmentType AssignedType { get; set; }
		private string m_sAssignedTo = "";
		public string AssignedTo { get { return m_sAssignedTo; } set { m_sAssignedTo = value ?? ""; } }
		public bool Async { get; set; }
		public bool AutoRun { get; set; }
		public bool CanSkip { get; set; }
		public bool SelfCheck { get; set; }
		public bool CanSpawnConcurrency { get; set; }
		public bool HasBeenExecuted { get; set; }
		public double StepPercComplete { get; internal set; }
		public int StatusID { get; set; } = -1;
		public string StepName { get; set; }
		public double DefaultPercComplete { get; set; }
		public string NotificationType { get; set; } = "";

		/// <summary>The step type's ID, or 0 when that step type no longer exists.</summary>
		public int StepTypeID { get { return Type != null ? m_lTypeID : 0; } }

		public bool HasBeenStarted
		{
			get { return m_bStarted; }
			set { m_bStarted = value; Store(); }
		}

		/// <summary>Writes this step's settings and state to the stored workflow.</summary>
		public void Store()
		{
			JTXWorkflowConfig pStore = m_owner.m_stored;
			JTXStep pStored = pStore == null ? null : pStore.m_model.Step(StepID);
			if (pStored != null)
				pStore.m_model.Steps[pStore.m_model.Steps.IndexOf(pStored)] = Copy(pStore);
		}

		internal JTXStep Copy(JTXWorkflowConfig owner)
		{
			JTXStep s = (JTXStep)MemberwiseClone();
			s.m_owner = owner;
			return s;
		}

		internal IJTXStepType2 Type { get { return m_owner.m_db.Config.GetStepTypeByID(m_lTypeID) as IJTXStepType2; } }

		int IJTXStepType.ID { get { return m_lTypeID; } }
		string IJTXStepType.Name { get { return StepName; } set { StepName = value; } }
		string IJTXStepType.Description { get { return Type != null ? Type.Description : ""; } set { Type.Description = value; } }
		jtxExecutionType IJTXStepType.ExecutionType { get { return Type != null ? Type.ExecutionType : jtxExecutionType.jtxExecuteModeNone; } set { Type.ExecutionType = value; } }
		string IJTXStepType.ProgramCalled { get { return Type != null ? Type.ProgramCalled : ""; } set { Type.ProgramCalled = value; } }
		object[] IJTXStepType.Arguments { get { return Type != null ? Type.Arguments : new object[0]; } set { Type.Arguments = value; } }
		bool IJTXStepType.Visible { get { return Type != null && Type.Visible; } set { Type.Visible = value; } }
		jtxStepTypeIndicator IJTXStepType2.IndicatorShape { get { return Type != null ? Type.IndicatorShape : jtxStepTypeIndicator.jtxStepTypeIndicatorStandard; } set { Type.IndicatorShape = value; } }
		void IJTXStepType.Store() { Type.Store(); }
	}

	/// <summary>The data of one workflow: steps, paths, first step and execution state.</summary>
	internal class JTXModel
	{
		public List<JTXStep> Steps = new List<JTXStep>();
		public List<JTXPath> Paths = new List<JTXPath>();
		public List<int> Current = new List<int>();
		public int FirstStep;
		public int NextStepID = 1;
		public bool Ready;

		public JTXStep Step(int lID) { return Steps.Find(s => s.StepID == lID); }

		public JTXModel Copy(JTXWorkflowConfig owner)
		{
			JTXModel m = (JTXModel)MemberwiseClone();
			m.Steps = Steps.ConvertAll(s => s.Copy(owner));
			m.Paths = Paths.ConvertAll(p => p.Copy());
			m.Current = new List<int>(Current);
			return m;
		}
	}

	public class JTXValidationResult : IJTXWorkflowValidationResult
	{
		public int resultCode { get; internal set; }
		public IJTXStepSet stepsFailed { get; internal set; }
	}

	/// <summary>
	/// A workflow configuration as handed out: a working copy of a stored definition. Edits stay in
	/// the copy until SaveModel writes it back; a later load reads what was saved.
	/// </summary>
	public abstract class JTXWorkflowConfig : IJTXWorkflowConfiguration2
	{
		public const int DefaultReturnCode = 52204;
		internal readonly JTXDatabase m_db;
		internal JTXModel m_model = new JTXModel();
		internal JTXWorkflowConfig m_stored;

		internal JTXWorkflowConfig(JTXDatabase db) { m_db = db; }

		public int ID { get; internal set; }
		public string Name { get; set; }

		/// <summary>A working copy of this stored item.</summary>
		internal JTXWorkflowConfig LoadCopy()
		{
			JTXWorkflowConfig c = (JTXWorkflowConfig)MemberwiseClone();
			c.m_stored = this;
			c.m_model = m_model.Copy(c);
			return c;
		}

		public int AddStep(int lStepTypeID)
		{
			IJTXStepType t = m_db.Config.GetStepTypeByID(lStepTypeID);
			JTXStep s = new JTXStep { m_owner = this, m_lTypeID = lStepTypeID, StepID = m_model.NextStepID++, CommonID = m_db.NewID(), StepName = t != null ? t.Name : "" };
			if (m_model.Steps.Count == 0)
				m_model.FirstStep = s.StepID;
			m_model.Steps.Add(s);
			return s.StepID;
		}

		public IJTXStep GetStep(int lStepID) { return m_model.Step(lStepID); }

		public void RemoveStep(int lStepID)
		{
			m_model.Steps.RemoveAll(s => s.StepID == lStepID);
			m_model.Paths.RemoveAll(p => p.SourceStepID == lStepID || p.DestStepID == lStepID);
			m_model.Current.Remove(lStepID);
			if (m_model.FirstStep == lStepID)
				m_model.FirstStep = 0;
		}

		public void AddPath(int lSourceStepID, int lDestStepID, int lReturnCode, string sName)
		{
			AddPath(lSourceStepID, lDestStepID, lReturnCode, sName, null);
		}

		public void AddPath(int lSourceStepID, int lDestStepID, int lReturnCode, string sName, IPropertySet pExtendedProperties)
		{
			if (m_model.Step(lSourceStepID) == null || m_model.Step(lDestStepID) == null)
				throw new ArgumentException("A path needs two existing steps.");
			JTXPath p = new JTXPath { SourceStepID = lSourceStepID, DestStepID = lDestStepID, ReturnCode = lReturnCode, Name = sName ?? "", AssignedTo = "", StatusID = -1 };
			if (pExtendedProperties != null)
			{
				object o = pExtendedProperties.GetProperty("AssignedType");
				if (o != null) p.AssignedType = (jtxAssignmentType)Convert.ToInt32(o);
				p.AssignedTo = Convert.ToString(pExtendedProperties.GetProperty("AssignedTo")) ?? "";
				o = pExtendedProperties.GetProperty("StatusID");
				if (o != null) p.StatusID = Convert.ToInt32(o);
			}
			m_model.Paths.Add(p);
		}

		public void RemovePath(int lSourceStepID, int lDestStepID)
		{
			m_model.Paths.RemoveAll(p => p.SourceStepID == lSourceStepID && p.DestStepID == lDestStepID);
		}

		public IJTXPath GetPath(int lSourceStepID, int lDestStepID)
		{
			return m_model.Paths.Find(p => p.SourceStepID == lSourceStepID && p.DestStepID == lDestStepID);
		}

		internal IEnumerable<JTXPath> PathsFrom(int lStepID) { return m_model.Paths.Where(p => p.SourceStepID == lStepID); }

		public int[] GetAllSteps() { return m_model.Steps.Select(s => s.StepID).ToArray(); }
		public int[] GetAllNextSteps(int lStepID) { return PathsFrom(lStepID).Select(p => p.DestStepID).Distinct().ToArray(); }
		public int[] GetNextSteps(int lStepID, int lReturnCode) { return PathsFrom(lStepID).Where(p => p.ReturnCode == lReturnCode).Select(p => p.DestStepID).Distinct().ToArray(); }
		public int[] GetReturnCodes(int lStepID) { return PathsFrom(lStepID).Select(p => p.ReturnCode).Distinct().ToArray(); }

		public string GetReturnCodeDescription(int lSourceStepID, int lDestStepID, int lReturnCode)
		{
			JTXPath p = m_model.Paths.Find(x => x.SourceStepID == lSourceStepID && x.DestStepID == lDestStepID && x.ReturnCode == lReturnCode);
			if (p != null && p.Name != "")
				return p.Name;
			return lReturnCode == DefaultReturnCode ? "" : lReturnCode.ToString();
		}

		private List<JTXStep> Starts() { return m_model.Steps.FindAll(s => !m_model.Paths.Any(p => p.DestStepID == s.StepID)); }

		/// <summary>
		/// The step no path leads to; when there are none (a loop back to the start) or several, the
		/// first step, which is the first one added unless set; 0 when there is none.
		/// </summary>
		public int GetFirstStep()
		{
			List<JTXStep> starts = Starts();
			if (m_model.Step(m_model.FirstStep) != null && (starts.Count == 0 || starts.Any(s => s.StepID == m_model.FirstStep)))
				return m_model.FirstStep;
			return starts.Count > 0 ? starts[0].StepID : 0;
		}

		public void SetFirstStep(int lStepID) { m_model.FirstStep = lStepID; }

		public void Clear()
		{
			m_model.Steps.Clear();
			m_model.Paths.Clear();
			m_model.Current.Clear();
			m_model.FirstStep = 0;
		}

		public void SaveModel() { m_stored.m_model = m_model.Copy(m_stored); }

		public IJTXWorkflowValidationResult ValidateWorkflow()
		{
			List<JTXStep> steps = m_model.Steps;
			List<JTXPath> paths = m_model.Paths;
			if (steps.Count == 0)
				return Result(eJTXWorkflowValidationResultCodes.jtxworkflowvalidResultOK, null);
			List<JTXStep> loops = steps.FindAll(s => paths.Any(p => p.SourceStepID == s.StepID && p.DestStepID == s.StepID));
			if (loops.Count > 0)
				return Result(eJTXWorkflowValidationResultCodes.jtxworkflowvalidResultLoopToSelf, loops);
			// Steps not linked, through paths in either direction, to the first step
			HashSet<int> linked = new HashSet<int> { GetFirstStep() == 0 ? steps[0].StepID : GetFirstStep() };
			for (bool bMore = true; bMore; )
			{
				bMore = false;
				foreach (JTXPath p in paths)
					if (linked.Contains(p.SourceStepID) != linked.Contains(p.DestStepID))
						bMore |= linked.Add(p.SourceStepID) | linked.Add(p.DestStepID);
			}
			List<JTXStep> floating = steps.FindAll(s => !linked.Contains(s.StepID));
			if (floating.Count > 0)
				return Result(eJTXWorkflowValidationResultCodes.jtxworkflowvalidResultFloatingSteps, floating);
			List<JTXStep> starts = Starts();
			if (starts.Count > 1)
				return Result(eJTXWorkflowValidationResultCodes.jtxworkflowvalidResultMultipleStart, starts);
			if (starts.Count == 0 && m_model.Step(m_model.FirstStep) == null)
				return Result(eJTXWorkflowValidationResultCodes.jtxworkflowvalidResultNoStartStep, null);
			List<JTXStep> ends = steps.FindAll(s => !paths.Any(p => p.SourceStepID == s.StepID));
			if (ends.Count > 1)
				return Result(eJTXWorkflowValidationResultCodes.jtxworkflowvalidResultMultipleEnd, ends);
			if (ends.Count == 0)
				return Result(eJTXWorkflowValidationResultCodes.jtxworkflowvalidResultNoEndStep, null);
			List<JTXStep> failed = steps.FindAll(s => s.Type == null);
			if (failed.Count > 0)
				return Result(eJTXWorkflowValidationResultCodes.jtxworkflowvalidResultStepsFailed, failed);
			return Result(eJTXWorkflowValidationResultCodes.jtxworkflowvalidResultOK, null);
		}

		private static JTXValidationResult Result(eJTXWorkflowValidationResultCodes eCode, List<JTXStep> steps)
		{
			return new JTXValidationResult { resultCode = (int)eCode, stepsFailed = steps == null ? null : new JTXStepSet(steps) };
		}
	}

	/// <summary>A workflow definition, stored in the configuration.</summary>
	public class JTXWorkflow : JTXWorkflowConfig, IJTXWorkflow
	{
		internal JTXWorkflow(JTXDatabase db) : base(db) { }
	}

	/// <summary>A job type: it carries its own workflow, which shares the job type's ID.</summary>
	public class JTXJobType : JTXWorkflow, IJTXJobType3
	{
		internal JTXJobType(JTXDatabase db) : base(db) { }
		public IJTXWorkflow Workflow { get { return this; } }
	}
}
