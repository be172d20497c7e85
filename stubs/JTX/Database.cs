// Stand-in for the job-tracking library's in-memory database and its configuration (users, groups, types, statuses).
using System;
using System.Collections.Generic;
using System.Text;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.JTX.Utilities;

namespace ESRI.ArcGIS.JTX
{
	public class JTXSet<T> : List<T>, IJTXSet<T>
	{
		public JTXSet() { }
		public JTXSet(IEnumerable<T> items) : base(items) { }
	}

	public class JTXUserSet : JTXSet<IJTXUser>, IJTXUserSet { public JTXUserSet(IEnumerable<IJTXUser> i) : base(i) { } }
	public class JTXUserGroupSet : JTXSet<IJTXUserGroup>, IJTXUserGroupSet { public JTXUserGroupSet(IEnumerable<IJTXUserGroup> i) : base(i) { } }
	public class JTXPrivilegeSet : JTXSet<IJTXPrivilege>, IJTXPrivilegeSet { public JTXPrivilegeSet(IEnumerable<IJTXPrivilege> i) : base(i) { } }
	public class JTXStatusSet : JTXSet<IJTXStatus>, IJTXStatusSet { public JTXStatusSet(IEnumerable<IJTXStatus> i) : base(i) { } }
	public class JTXNotificationTypeSet : JTXSet<IJTXNotificationType>, IJTXNotificationTypeSet { public JTXNotificationTypeSet(IEnumerable<IJTXNotificationType> i) : base(i) { } }
	public class JTXActivityTypeSet : JTXSet<IJTXActivityType>, IJTXActivityTypeSet { public JTXActivityTypeSet(IEnumerable<IJTXActivityType> i) : base(i) { } }
	public class JTXStepTypeSet : JTXSet<IJTXStepType>, IJTXStepTypeSet { public JTXStepTypeSet(IEnumerable<IJTXStepType> i) : base(i) { } }
	public class JTXStepSet : JTXSet<IJTXStep>, IJTXStepSet { public JTXStepSet(IEnumerable<IJTXStep> i) : base(i) { } }
	public class JTXJobHoldSet : JTXSet<IJTXJobHold>, IJTXJobHoldSet { public JTXJobHoldSet(IEnumerable<IJTXJobHold> i) : base(i) { } }
	public class JTXJobDependencySet : JTXSet<IJTXJobDependency>, IJTXJobDependencySet { public JTXJobDependencySet(IEnumerable<IJTXJobDependency> i) : base(i) { } }

	/// <summary>A job's history entry, as LogJobAction records it.</summary>
	public class JTXHistoryEntry
	{
		public int JobID; public string ActivityType; public string Message; public string Comment; public string User; public DateTime When;
	}

	/// <summary>A notification as SendNotification records it (nothing is sent).</summary>
	public class JTXNotice
	{
		public int JobID; public string NotificationType; public string Subject; public string Recipient;
	}

	public class JTXDatabase : IJTXDatabase
	{
		internal int m_iNextID = 1;
		internal readonly Dictionary<int, JTXWorkflow> m_definitions = new Dictionary<int, JTXWorkflow>();
		internal readonly Dictionary<int, JTXWorkflow> m_openDefinitions = new Dictionary<int, JTXWorkflow>();
		private readonly GdbWorkspace m_workspace = new GdbWorkspace();
		public readonly JTXConfiguration Config;
		public readonly JTXJobManager Jobs;
		public readonly List<JTXHistoryEntry> History = new List<JTXHistoryEntry>();
		public readonly List<JTXNotice> Notifications = new List<JTXNotice>();
		public readonly List<string> Log = new List<string>();

		public JTXDatabase()
		{
			Config = new JTXConfiguration(this);
			Jobs = new JTXJobManager(this);
			m_workspace.CreateTable(Constants.JTX_TABLE_JOB_BLOB, "JOBID", Constants.FIELD_JOB_BLOB);
			m_workspace.CreateTable(Constants.JTX_TABLE_JOB_TYPE_BLOB, "JOBTYPEID", Constants.FIELD_JOBTYPE_BLOB);
		}

		internal int NewID() { return m_iNextID++; }

		/// <summary>The object handed out for a stored item: loaded once, then the same object.</summary>
		internal static T Open<T>(Dictionary<int, T> stored, Dictionary<int, T> open, int lID) where T : JTXWorkflowConfig
		{
			T o, s;
			if (!open.TryGetValue(lID, out o) && stored.TryGetValue(lID, out s))
				open[lID] = o = (T)s.LoadCopy();
			return o;
		}

		/// <summary>The user the engine works for: the account running the program.</summary>
		public string CurrentUserName { get { return Environment.UserName; } }

		public IJTXConfiguration ConfigurationManager { get { return Config; } }
		public IJTXJobManager JobManager { get { return Jobs; } }
		public IWorkspace JTXWorkspace { get { return m_workspace; } }
		/// <summary>
		/// This stub gives back the name exactly as passed. The Workflow Manager database instead
		/// qualifies the name with the database and owner of its repository.
		/// </summary>
		public string QualifyDatasetName(string sName) { return sName; }
		public void LogMessage(int lLevel, int lCode, string sMessage) { Log.Add(lLevel + " " + lCode + " " + sMessage); }
		public void LogMessage(jtxLogLevel eLevel, int lCode, string sMessage) { LogMessage((int)eLevel, lCode, sMessage); }

		/// <summary>Writes a layout XML into a layout table (JTX_TABLE_JOB_BLOB keyed JOBID, JTX_TABLE_JOB_TYPE_BLOB keyed JOBTYPEID).</summary>
		public void StoreLayout(string sTable, int lID, string sXml)
		{
			ITable pTable = m_workspace.OpenTable(sTable);
			IRow pRow = KeyRow(pTable.Update(null, false), pTable, sTable, lID) ?? (IRow)pTable.CreateRowBuffer();
			pRow.set_Value(pTable.Fields.FindField(KeyField(sTable)), lID);
			pRow.set_Value(pTable.Fields.FindField(BlobField(sTable)), new JTXBlobHelperClass().StringToStream(sXml));
			pRow.Store();
		}

		/// <summary>The layout XML stored for an ID, or null.</summary>
		public string ReadLayout(string sTable, int lID)
		{
			ITable pTable = m_workspace.OpenTable(sTable);
			IRow pRow = KeyRow(pTable.Search(null, false), pTable, sTable, lID);
			return pRow == null ? null : new JTXBlobHelperClass().StreamToString((IMemoryBlobStream)pRow.get_Value(pTable.Fields.FindField(BlobField(sTable))));
		}

		private static string KeyField(string sTable) { return sTable == Constants.JTX_TABLE_JOB_BLOB ? "JOBID" : "JOBTYPEID"; }
		private static string BlobField(string sTable) { return sTable == Constants.JTX_TABLE_JOB_BLOB ? Constants.FIELD_JOB_BLOB : Constants.FIELD_JOBTYPE_BLOB; }

		private static IRow KeyRow(ICursor pCursor, ITable pTable, string sTable, int lID)
		{
			int iKey = pTable.Fields.FindField(KeyField(sTable));
			for (IRow pRow = pCursor.NextRow(); pRow != null; pRow = pCursor.NextRow())
				if (Convert.ToInt32(pRow.get_Value(iKey)) == lID)
					return pRow;
			return null;
		}

		/// <summary>Replaces [NAME] tokens of a template with the job's and the property set's values.</summary>
		internal static string Expand(string sTemplate, IJTXJob pJob, IPropertySet pProps)
		{
			StringBuilder sb = new StringBuilder(sTemplate ?? "");
			if (pJob != null)
				sb.Replace("[JOB_ID]", pJob.ID.ToString()).Replace("[JOB_NAME]", pJob.Name);
			PropertySetClass ps = pProps as PropertySetClass;
			if (ps != null)
				foreach (KeyValuePair<string, object> kv in ps.m_values)
					sb.Replace(kv.Key, Convert.ToString(kv.Value));
			return sb.ToString();
		}
	}

	public class JTXBlobHelperClass : IJTXBlobHelper
	{
		public IMemoryBlobStream StringToStream(string sValue)
		{
			return new MemoryBlobStreamClass { Bytes = Encoding.UTF8.GetBytes(sValue ?? "") };
		}

		public string StreamToString(IMemoryBlobStream pStream)
		{
			return pStream == null || pStream.Bytes == null ? "" : Encoding.UTF8.GetString(pStream.Bytes);
		}
	}

	public class JTXNamed
	{
		public int ID { get; internal set; }
		public string Name { get; set; }
	}

	public class JTXPrivilege : JTXNamed, IJTXPrivilege { }

	public class JTXStatus : JTXNamed, IJTXStatus { }

	public class JTXActivityType : JTXNamed, IJTXActivityType { public string Message { get; set; } }

	public class JTXNotificationType : JTXNamed, IJTXNotificationType
	{
		public string GUID { get; internal set; }
		public string Subject { get; set; }
	}

	public class JTXUserGroup : JTXNamed, IJTXUserGroup
	{
		internal readonly List<IJTXUser> m_users = new List<IJTXUser>();
		internal readonly List<IJTXPrivilege> m_privileges = new List<IJTXPrivilege>();
		public IJTXUserSet Users { get { return new JTXUserSet(m_users); } }
	}

	public class JTXUser : IJTXUser
	{
		private readonly JTXConfiguration m_config;
		internal readonly List<IJTXPrivilege> m_privileges = new List<IJTXPrivilege>();
		internal JTXUser(JTXConfiguration config) { m_config = config; }
		public int ID { get; internal set; }
		public string UserName { get; internal set; }
		public string FullName { get; set; }

		public IJTXUserGroupSet Groups
		{
			get { return new JTXUserGroupSet(m_config.m_groups.FindAll(g => ((JTXUserGroup)g).m_users.Contains(this))); }
		}

		public IJTXPrivilegeSet Privileges
		{
			get
			{
				JTXPrivilegeSet all = new JTXPrivilegeSet(m_privileges);
				foreach (JTXUserGroup g in Groups)
					foreach (IJTXPrivilege p in g.m_privileges)
						if (!all.Contains(p))
							all.Add(p);
				return all;
			}
		}
	}

	public class JTXStepType : IJTXStepType2
	{
		private readonly JTXConfiguration m_config;
		internal JTXStepType(JTXConfiguration config, int lID) { m_config = config; ID = lID; Visible = true; Arguments = new object[0]; Description = ""; ProgramCalled = ""; }
		public int ID { get; private set; }
		public string Name { get; set; }
		public string Description { get; set; }
		public jtxExecutionType ExecutionType { get; set; }
		public string ProgramCalled { get; set; }
		public object[] Arguments { get; set; }
		public bool Visible { get; set; }
		public jtxStepTypeIndicator IndicatorShape { get; set; }

		/// <summary>
		/// Store here only adds the step type to the in-memory list, and only once. The Workflow
		/// Manager class writes the step type to its database.
		/// </summary>
		public void Store()
		{
			if (!m_config.m_stepTypes.Contains(this))
				m_config.m_stepTypes.Add(this);
		}
	}

	public class JTXConfiguration : IJTXConfigurationEdit
	{
		private readonly JTXDatabase m_db;
		internal readonly List<IJTXStepType> m_stepTypes = new List<IJTXStepType>();
		internal readonly List<IJTXUser> m_users = new List<IJTXUser>();
		internal readonly List<IJTXUserGroup> m_groups = new List<IJTXUserGroup>();
		internal readonly List<IJTXStatus> m_statuses = new List<IJTXStatus>();
		internal readonly List<IJTXPrivilege> m_privileges = new List<IJTXPrivilege>();
		internal readonly List<IJTXNotificationType> m_notificationTypes = new List<IJTXNotificationType>();
		internal readonly List<IJTXActivityType> m_activityTypes = new List<IJTXActivityType>();
		private readonly Dictionary<string, string> m_settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		internal JTXConfiguration(JTXDatabase db) { m_db = db; }

		public IJTXStepTypeSet StepTypes { get { return new JTXStepTypeSet(m_stepTypes); } }
		public IJTXUserSet Users { get { return new JTXUserSet(m_users); } }
		public IJTXUserGroupSet UserGroups { get { return new JTXUserGroupSet(m_groups); } }
		public IJTXStatusSet Statuses { get { return new JTXStatusSet(m_statuses); } }
		public IJTXNotificationTypeSet NotificationTypes { get { return new JTXNotificationTypeSet(m_notificationTypes); } }
		public IJTXActivityTypeSet ActivityTypes { get { return new JTXActivityTypeSet(m_activityTypes); } }

		public IJTXStepType GetStepTypeByID(int lID) { return m_stepTypes.Find(t => t.ID == lID); }
		public IJTXUser GetUser(string sUserName) { return m_users.Find(u => Same(u.UserName, sUserName)); }
		public IJTXUserGroup GetUserGroup(string sName) { return m_groups.Find(g => Same(g.Name, sName)); }
		public IJTXStatus GetStatus(string sName) { return m_statuses.Find(s => Same(s.Name, sName)); }
		public IJTXStatus GetStatusByID(int lID) { return m_statuses.Find(s => s.ID == lID); }
		public IJTXNotificationType GetNotificationType(string sName) { return m_notificationTypes.Find(n => Same(n.Name, sName)); }
		public IJTXActivityType GetActivityType(string sName) { return m_activityTypes.Find(a => Same(a.Name, sName)); }
		public string GetSetting(string sName) { string s; return m_settings.TryGetValue(sName, out s) ? s : null; }

		private JTXWorkflow Definition(int lID) { return JTXDatabase.Open(m_db.m_definitions, m_db.m_openDefinitions, lID); }

		internal static bool Same(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

		public IJTXStepType2 CreateStepType() { return new JTXStepType(this, m_db.NewID()); }

		#region Building (host side)

		public void SetSetting(string sName, string sValue) { m_settings[sName] = sValue; }

		public IJTXUser AddUser(string sUserName, string sFullName)
		{
			JTXUser u = new JTXUser(this) { ID = m_db.NewID(), UserName = sUserName, FullName = sFullName };
			m_users.Add(u);
			return u;
		}

		public IJTXUserGroup AddGroup(string sName, params IJTXUser[] users)
		{
			JTXUserGroup g = new JTXUserGroup { ID = m_db.NewID(), Name = sName };
			g.m_users.AddRange(users);
			m_groups.Add(g);
			return g;
		}

		/// <summary>Grants a privilege (created when new) to the user or group of that name.</summary>
		public void Grant(string sUserOrGroup, string sPrivilege)
		{
			IJTXPrivilege p = m_privileges.Find(x => Same(x.Name, sPrivilege));
			if (p == null)
				m_privileges.Add(p = new JTXPrivilege { ID = m_db.NewID(), Name = sPrivilege });
			JTXUser u = GetUser(sUserOrGroup) as JTXUser;
			JTXUserGroup g = GetUserGroup(sUserOrGroup) as JTXUserGroup;
			if (u == null && g == null)
				throw new ArgumentException("No user or group named " + sUserOrGroup);
			(u != null ? u.m_privileges : g.m_privileges).Add(p);
		}

		public IJTXStatus AddStatus(string sName)
		{
			JTXStatus s = new JTXStatus { ID = m_db.NewID(), Name = sName };
			m_statuses.Add(s);
			return s;
		}

		public IJTXNotificationType AddNotificationType(string sName, string sSubject)
		{
			JTXNotificationType n = new JTXNotificationType { ID = m_db.NewID(), Name = sName, Subject = sSubject, GUID = "{" + Guid.NewGuid().ToString().ToUpper() + "}" };
			m_notificationTypes.Add(n);
			return n;
		}

		public IJTXActivityType AddActivityType(string sName, string sMessage)
		{
			JTXActivityType a = new JTXActivityType { ID = m_db.NewID(), Name = sName, Message = sMessage };
			m_activityTypes.Add(a);
			return a;
		}

		public IJTXStepType2 AddStepType(string sName, jtxExecutionType eType, jtxStepTypeIndicator eShape, string sProgram, params object[] arguments)
		{
			IJTXStepType2 t = CreateStepType();
			t.Name = sName;
			t.ExecutionType = eType;
			t.IndicatorShape = eShape;
			t.ProgramCalled = sProgram ?? "";
			t.Arguments = arguments;
			t.Store();
			return t;
		}

		public void DeleteStepType(int lID) { m_stepTypes.RemoveAll(t => t.ID == lID); }

		/// <summary>A new job type with an empty workflow; build it, then SaveModel.</summary>
		public JTXJobType AddJobType(string sName)
		{
			JTXJobType jt = new JTXJobType(m_db) { ID = m_db.NewID(), Name = sName };
			m_db.m_definitions[jt.ID] = jt;
			return (JTXJobType)Definition(jt.ID);
		}

		/// <summary>A new workflow definition (not a job type); build it, then SaveModel.</summary>
		public JTXWorkflow AddWorkflow(string sName)
		{
			JTXWorkflow w = new JTXWorkflow(m_db) { ID = m_db.NewID(), Name = sName };
			m_db.m_definitions[w.ID] = w;
			return Definition(w.ID);
		}

		#endregion
	}
}
