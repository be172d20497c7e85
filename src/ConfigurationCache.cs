/*
 * Holds a static snapshot of one database's configuration, shared by every panel and form in the
 * process. Load clears every collection and refills it, so a later Load replaces the earlier data.
 * Lookups are keyed by user, status or type name, and a later duplicate overwrites an earlier one.
 * The current user is found by the operating system login name, and his groups, their members and
 * his privilege names come from that match. The getters return the live collections, not copies,
 * so callers see the contents of the next Load.
 */
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.JTX;

namespace ESRI.ArcGIS.JTXUI
{
	/// <summary>
	/// The database's configuration as the panel and its forms read it: users, groups, statuses,
	/// notification and activity types, the current user and his privileges, and the settings.
	/// Filled by Load when a panel is given its database.
	/// </summary>
	public static class ConfigurationCache
	{
		/// <summary>
		/// Keyed by UserName. GetFullnameFromUsername and AssignStep's check for a missing assignee
		/// use it.
		/// </summary>
		private static Dictionary<string, IJTXUser> m_users = new Dictionary<string, IJTXUser>();
		private static List<IJTXUserGroup> m_groups = new List<IJTXUserGroup>();
		private static Dictionary<string, IJTXStatus> m_statuses = new Dictionary<string, IJTXStatus>();
		private static Dictionary<string, IJTXNotificationType> m_notificationTypes = new Dictionary<string, IJTXNotificationType>();
		private static Dictionary<string, IJTXActivityType> m_activityTypes = new Dictionary<string, IJTXActivityType>();
		private static List<string> m_privileges = new List<string>();
		/// <summary>
		/// Holds only the current user's groups, and stays empty when no configured user matches
		/// the login name.
		/// </summary>
		private static List<IJTXUserGroup> m_usersGroups = new List<IJTXUserGroup>();
		/// <summary>
		/// Keyed by user name, so a member of two of those groups appears only once.
		/// </summary>
		private static Dictionary<string, IJTXUser> m_usersInUsersGroups = new Dictionary<string, IJTXUser>();
		private static IJTXUser m_pCurrentUser;

		public static bool AutoFitWorkflow;
		public static bool AutoStatusAssign;
		public static bool UseStepStatusAssign;
		public static bool ConfirmProceduralStepCheck;
		public static bool RequireCheckStartProceduralStep;
		public static bool ShowStepIDs;
		// -1 keeps the step's own colour.
		public static int WorkflowSelectedStepFillColor = -1;
		public static int WorkflowSelectedStepOutlineColor = -1;
		public static int WorkflowSelectedStepTextColor = -1;
		/// <summary>
		/// Outline width used when the setting is missing or not an integer.
		/// </summary>
		public static int WorkflowSelectedStepOutlineWidth = 2;

		public static void Load(IJTXDatabase pDatabase)
		{
			m_users.Clear();
			m_groups.Clear();
			m_statuses.Clear();
			m_notificationTypes.Clear();
			m_activityTypes.Clear();
			m_privileges.Clear();
			m_usersGroups.Clear();
			m_usersInUsersGroups.Clear();
			m_pCurrentUser = null;
			// Returns before the settings are read, so with a null database the flags and colours
			// keep what the previous Load set.
			if (pDatabase == null)
				return;

			IJTXConfiguration pConfig = pDatabase.ConfigurationManager;
			foreach (IJTXUser pUser in pConfig.Users)
				m_users[pUser.UserName] = pUser;
			foreach (IJTXUserGroup pGroup in pConfig.UserGroups)
				m_groups.Add(pGroup);
			foreach (IJTXStatus pStatus in pConfig.Statuses)
				m_statuses[pStatus.Name] = pStatus;
			foreach (IJTXNotificationType pType in pConfig.NotificationTypes)
				m_notificationTypes[pType.Name] = pType;
			foreach (IJTXActivityType pType in pConfig.ActivityTypes)
				m_activityTypes[pType.Name] = pType;

			// Null when no configured user has the login name. In that case the group lists and
			// privileges stay empty, and CurrentUserHasPrivilege is false for every name.
			m_pCurrentUser = pConfig.GetUser(GetCurrentSystemUser());
			if (m_pCurrentUser != null)
			{
				foreach (IJTXUserGroup pGroup in m_pCurrentUser.Groups)
				{
					m_usersGroups.Add(pGroup);
					foreach (IJTXUser pUser in pGroup.Users)
						m_usersInUsersGroups[pUser.UserName] = pUser;
				}
				foreach (IJTXPrivilege pPrivilege in m_pCurrentUser.Privileges)
					m_privileges.Add(pPrivilege.Name);
			}

			AutoFitWorkflow = GetBoolSetting(pConfig, "AutoFitWorkflow");
			AutoStatusAssign = GetBoolSetting(pConfig, "AutoStatusAssign");
			UseStepStatusAssign = GetBoolSetting(pConfig, "UseStepStatusAssign");
			ConfirmProceduralStepCheck = GetBoolSetting(pConfig, "ConfirmProceduralStepCheck");
			RequireCheckStartProceduralStep = GetBoolSetting(pConfig, "RequireCheckStartProceduralStep");
			ShowStepIDs = GetBoolSetting(pConfig, "ShowStepIDs");
			WorkflowSelectedStepFillColor = GetIntSetting(pConfig, "WorkflowSelectedStepFillColor", -1);
			WorkflowSelectedStepOutlineColor = GetIntSetting(pConfig, "WorkflowSelectedStepOutlineColor", -1);
			WorkflowSelectedStepTextColor = GetIntSetting(pConfig, "WorkflowSelectedStepTextColor", -1);
			WorkflowSelectedStepOutlineWidth = GetIntSetting(pConfig, "WorkflowSelectedStepOutlineWidth", 2);
		}

		private static bool GetBoolSetting(IJTXConfiguration pConfig, string sName)
		{
			bool bValue;
			// A missing or unparsable value counts as false.
			return bool.TryParse(pConfig.GetSetting(sName), out bValue) && bValue;
		}

		private static int GetIntSetting(IJTXConfiguration pConfig, string sName, int iDefault)
		{
			int iValue;
			// For example, "-1" parses to -1, while "abc" or a missing setting returns iDefault.
			return int.TryParse(pConfig.GetSetting(sName), out iValue) ? iValue : iDefault;
		}

		public static Dictionary<string, IJTXUser> GetUsers()
		{
			return m_users;
		}

		public static List<IJTXUserGroup> GetGroups()
		{
			return m_groups;
		}

		public static Dictionary<string, IJTXStatus> GetStatuses()
		{
			return m_statuses;
		}

		public static Dictionary<string, IJTXNotificationType> GetNotificationTypes()
		{
			return m_notificationTypes;
		}

		public static IJTXActivityType GetActivityType(string sName)
		{
			IJTXActivityType pType;
			// An unknown name gives null rather than throwing.
			return m_activityTypes.TryGetValue(sName, out pType) ? pType : null;
		}

		/// <summary>
		/// The names of the current user's privileges, his own and his groups'.
		/// </summary>
		public static List<string> GetPrivileges()
		{
			return m_privileges;
		}

		public static bool CurrentUserHasPrivilege(string sPrivilege)
		{
			// Uses the list's default string equality, so the privilege name must match exactly,
			// case included.
			return m_privileges.Contains(sPrivilege);
		}

		/// <summary>
		/// The configured user whose name is the system user's, or null.
		/// </summary>
		public static IJTXUser GetCurrentJTXUser()
		{
			return m_pCurrentUser;
		}

		public static string GetCurrentSystemUser()
		{
			// Environment.UserName is the login name without a domain; Load looks it up among the
			// configured user names.
			return Environment.UserName;
		}

		public static List<IJTXUserGroup> GetUsersGroups()
		{
			return m_usersGroups;
		}

		public static Dictionary<string, IJTXUser> GetUsersInUsersGroups()
		{
			return m_usersInUsersGroups;
		}

		public static string GetFullnameFromUsername(string sUserName)
		{
			IJTXUser pUser;
			// Falls back to the user name itself, so an assignee missing from the cache still
			// shows some text.
			return m_users.TryGetValue(sUserName, out pUser) ? pUser.FullName : sUserName;
		}
	}
}
