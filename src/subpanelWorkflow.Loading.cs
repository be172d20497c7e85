using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.Utilities;
using ESRI.ArcGIS.JTX.TomSawyer;

namespace ESRI.ArcGIS.JTXUI
{
	public partial class subpanelWorkflow : UserControl, IJTXJobPanel, IJTXWorkflowExecutionCaller, IJTXWorkflowPanel
	{
		/// <summary>
		/// Colours of every drawn node, edge and edge label, by graph object ID.
		/// </summary>
		private Dictionary<int, ElementColorInfo> m_elementColors = new Dictionary<int, ElementColorInfo>();
		private List<int> m_pCurrentNodes = new List<int>();
		private List<string> m_pCurrentStepNames = new List<string>();
		private int m_iFillColor;
		private ArrayList m_pProceduralNodes = new ArrayList();
		private ArrayList m_pExecutableNodes = new ArrayList();
		private ArrayList m_pProgramNodes = new ArrayList();
		private ArrayList m_pQuestionNodes = new ArrayList();
		private ArrayList m_pFileURLNodes = new ArrayList();

		/// <summary>
		/// A new step is filled with the current fill colour.
		/// </summary>
		private int NodeColor
		{
			get { return m_iFillColor; }
		}

		private int LabelBackColor
		{
			get { return ColorTranslator.ToWin32(Color.White); }
		}

		private void SetDatabase(IJTXDatabase pDatabase)
		{
			m_pDatabase = pDatabase;
			ConfigurationCache.Load(pDatabase);
			m_bShowStepIDs = ConfigurationCache.ShowStepIDs;
			m_iFillColor = ColorTranslator.ToWin32(Color.LightSteelBlue);
			m_iLineColor = ColorTranslator.ToWin32(Color.Black);
			m_iTextColor = ColorTranslator.ToWin32(Color.Black);
			StepOutlineColor = ColorTranslator.ToWin32(Color.Black);
			AddNodesToTree("");
		}

		/// <summary>
		/// Lists the step types whose names contain the filter, in one folder per execution type.
		/// Folders are tagged with their execution type, step types with their ID.
		/// </summary>
		private void AddNodesToTree(string strFilter)
		{
			if (m_pDatabase == null)
				return;
			treeViewStepTypes.BeginUpdate();
			treeViewStepTypes.Nodes.Clear();
			m_pProceduralFolderNode = AddFolder("Procedural", jtxExecutionType.jtxExecutionTypeProcedural, m_pProceduralNodes);
			m_pExecutableFolderNode = AddFolder("Executables", jtxExecutionType.jtxExecutionTypeExecutableAction, m_pExecutableNodes);
			m_pProgramFolderNode = AddFolder("Programs", jtxExecutionType.jtxExecutionTypeProgrammatic, m_pProgramNodes);
			m_pQuestionFolderNode = AddFolder("Questions", jtxExecutionType.jtxExecutionTypeQuestion, m_pQuestionNodes);
			m_pFileURLFolderNode = AddFolder("Files and URLs", jtxExecutionType.jtxExecutionTypeFile, m_pFileURLNodes);

			foreach (IJTXStepType pStepType in m_pDatabase.ConfigurationManager.StepTypes)
			{
				if (strFilter != "" && pStepType.Name.IndexOf(strFilter, StringComparison.OrdinalIgnoreCase) < 0)
					continue;

				TreeNode pFolder = null;
				ArrayList pList = null;
				switch (pStepType.ExecutionType)
				{
					case jtxExecutionType.jtxExecutionTypeProcedural:
						pFolder = m_pProceduralFolderNode;
						pList = m_pProceduralNodes;
						break;
					case jtxExecutionType.jtxExecutionTypeExecutableAction:
						pFolder = m_pExecutableFolderNode;
						pList = m_pExecutableNodes;
						break;
					case jtxExecutionType.jtxExecutionTypeProgrammatic:
						pFolder = m_pProgramFolderNode;
						pList = m_pProgramNodes;
						break;
					case jtxExecutionType.jtxExecutionTypeQuestion:
						pFolder = m_pQuestionFolderNode;
						pList = m_pQuestionNodes;
						break;
					case jtxExecutionType.jtxExecutionTypeFile:
					case jtxExecutionType.jtxExecutionTypeURL:
						pFolder = m_pFileURLFolderNode;
						pList = m_pFileURLNodes;
						break;
					default:
						continue;
				}
				TreeNode pNode = pFolder.Nodes.Add(pStepType.Name);
				pNode.Tag = pStepType.ID;
				pNode.ImageIndex = 20;
				pNode.SelectedImageIndex = 20;
				pList.Add(pNode);
			}
			if (strFilter != "")
				treeViewStepTypes.ExpandAll();
			treeViewStepTypes.EndUpdate();
		}

		private TreeNode AddFolder(string strName, jtxExecutionType eType, ArrayList pList)
		{
			pList.Clear();
			TreeNode pFolder = treeViewStepTypes.Nodes.Add(strName);
			pFolder.Tag = eType;
			return pFolder;
		}

		/// <summary>
		/// Shows the cached job: its layout is drawn again only when another job was drawn or a
		/// refresh is forced, otherwise the drawn steps are those of the job as read again; the
		/// current steps are then marked.
		/// </summary>
		internal void LoadJob(IJTXJob pJob)
		{
			m_pJobType = null;
			m_pWorkflow = null;
			m_bHasHolds = ((IJTXJobHolds)pJob).GetHolds().Count > 0;
			if (m_iInitializedJob != pJob.ID || m_bForceWorkflowRefresh)
			{
				m_elementColors.Clear();
				LoadLayout();
				m_iInitializedJob = pJob.ID;
			}
			else
			{
				foreach (TSNode pNode in tsWorkflow.selectedGraph.nodeList)
				{
					if (pNode.userObject is IJTXStep)
						pNode.userObject = ((IJTXWorkflowConfiguration)pJob).GetStep(((IJTXStep)pNode.userObject).StepID);
				}
			}
			UpdateCtrlLayout(true);
		}

		public void SetJobType(IJTXJobType ipJobType)
		{
			m_pWorkflow = null;
			m_pJobType = ipJobType;
			LoadDefinition();
		}

		public void SetWorkflow(IJTXWorkflow ipWorkflow)
		{
			m_pJobType = null;
			m_pWorkflow = ipWorkflow;
			LoadDefinition();
		}

		/// <summary>
		/// Shows the job type's or the workflow's stored layout for editing.
		/// </summary>
		private void LoadDefinition()
		{
			m_jobCache.CachedJob = null;
			m_bHasHolds = false;
			if (m_pJobType == null && m_pWorkflow == null)
			{
				ResetPanel();
				return;
			}
			m_iInitializedJob = 0;
			tsWorkflow.Visible = true;
			m_elementColors.Clear();
			LoadLayout();
			UpdateCtrlLayout(false);
			Enabled = true;
		}

		/// <summary>
		/// True when the job is assigned to another user, or to a group the current user is not in.
		/// </summary>
		private bool AssignedToOthers
		{
			get
			{
				IJTXJob pJob = m_jobCache.CachedJob;
				if (pJob.AssignedType == jtxAssignmentType.jtxATUserName)
					return pJob.AssignedTo.ToUpper() != GetCurrentJTXUser().ToUpper();
				if (pJob.AssignedType == jtxAssignmentType.jtxATGroupName)
					return !ConfigurationCache.GetUsersGroups().Exists(g => g.Name.ToUpper() == pJob.AssignedTo.ToUpper());
				return false;
			}
		}

		private bool CanSetStep
		{
			get { return ConfigurationCache.CurrentUserHasPrivilege(Constants.PRIV_MANAGE_WORKFLOW); }
		}

		/// <summary>
		/// A job's steps are assigned within the current user's privileges; a job type's or a
		/// workflow's are not limited.
		/// </summary>
		private bool CheckPrivileges
		{
			get { return m_jobCache.IsJobCached; }
		}

		/// <summary>
		/// The current user's name: the configured user's, else the system user's.
		/// </summary>
		private string GetCurrentJTXUser()
		{
			IJTXUser pUser = ConfigurationCache.GetCurrentJTXUser();
			return pUser != null ? pUser.UserName : ConfigurationCache.GetCurrentSystemUser();
		}

		internal void PrintSetupGraph()
		{
			tsWorkflow.printSetup();
		}

		internal void PrintGraph()
		{
			tsWorkflow.print();
		}

		private int GetIntElement(XmlElement pElement, string strAttribName)
		{
			return GetIntElement(pElement, strAttribName, 0);
		}
	}
}
