using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTXUI;

namespace WorkflowHost
{
	/// <summary>
	/// The host's part: the application window that loads the workflow panel, hands it the current
	/// database and the job (or job type) to show, and shows its status messages.
	/// </summary>
	public class HostForm : Form, IJTXApplication
	{
		readonly JTXDatabase m_pDatabase;
		readonly ToolStripComboBox m_pItems = new ToolStripComboBox();
		readonly List<object> m_pObjects;
		readonly ToolStripStatusLabel m_pStatus = new ToolStripStatusLabel("Ready");
		// The last job event the panel raised, beside the panel's own status message.
		readonly ToolStripStatusLabel m_pEvent = new ToolStripStatusLabel();
		public readonly subpanelWorkflow Panel;

		public HostForm(JTXDatabase pDatabase, List<object> pObjects)
		{
			m_pDatabase = pDatabase;
			m_pObjects = pObjects;
			Size = new Size(1000, 700);
			// The host loads the configuration before it creates its panels.
			ConfigurationCache.Load(pDatabase);
			Panel = new subpanelWorkflow();
			Panel.Dock = DockStyle.Fill;
			Controls.Add(Panel);
			ToolStrip pBar = new ToolStrip();
			Text = Panel.Caption;
			pBar.Items.Add(new ToolStripLabel(Panel.Title, Panel.Icon) { ToolTipText = Panel.Tooltip });
			pBar.Items.Add(new ToolStripLabel("Show:"));
			pBar.Items.Add(m_pItems);
			m_pItems.DropDownStyle = ComboBoxStyle.DropDownList;
			m_pItems.Width = 250;
			foreach (object o in pObjects)
				m_pItems.Items.Add(Describe(o));
			m_pItems.SelectedIndexChanged += (s, e) => ShowItem(m_pObjects[m_pItems.SelectedIndex]);
			pBar.Items.Add(new ToolStripButton("Reload", null, (s, e) => Panel.ReloadWorkflow(ShownJob)));
			Controls.Add(pBar);
			StatusStrip pStatusBar = new StatusStrip();
			pStatusBar.Items.Add(m_pStatus);
			pStatusBar.Items.Add(m_pEvent);
			Controls.Add(pStatusBar);
			Panel.Attach(this);
			Panel.OnJobUpdated += (s, e) => m_pEvent.Text = "Job updated: " + Panel.Title + StatusOf(ShownJob);
			Panel.OnJobInvalidated += (s, e) => m_pEvent.Text = "Job " + e.JobID + " invalidated";
		}

		/// <summary>An item of the list: a job, a job type, a workflow, several jobs, or null for no job.</summary>
		static string Describe(object o)
		{
			if (o is IJTXJob)
				return "Job " + ((IJTXJob)o).ID + ": " + ((IJTXJob)o).Name;
			if (o is IJTXJobType)
				return "Job type: " + ((IJTXJobType)o).Name;
			if (o is IJTXWorkflow)
				return "Workflow: " + ((IJTXWorkflow)o).Name;
			if (o is List<IJTXJob>)
				return "Jobs " + string.Join(" and ", ((List<IJTXJob>)o).ConvertAll(j => j.ID));
			return "(no job)";
		}

		/// <summary>Selects an item by its name (or a job's ID, or its whole text in the list), or the first item.</summary>
		public void Open(string sName)
		{
			int i = 0;
			for (int j = 0; j < m_pObjects.Count; j++)
			{
				string s = Describe(m_pObjects[j]);
				if (s == sName || s.EndsWith(": " + sName) || s.StartsWith("Job " + sName + ":"))
					i = j;
			}
			m_pItems.SelectedIndex = i;
		}

		/// <summary>The job as the database holds it now, as the desktop application reads it; null for null.</summary>
		IJTXJob Read(IJTXJob pJob)
		{
			return pJob == null ? null : m_pDatabase.JobManager.GetJob(pJob.ID);
		}

		/// <summary>The job shown, as the database holds it now; null when no single job is shown.</summary>
		IJTXJob ShownJob { get { return Read(m_pObjects[m_pItems.SelectedIndex] as IJTXJob); } }

		static string StatusOf(IJTXJob pJob)
		{
			IJTXStatus pStatus = pJob == null ? null : pJob.Status;
			return pStatus == null ? "" : ", status " + pStatus.Name;
		}

		void ShowItem(object pItem)
		{
			m_pStatus.Text = "Ready";
			m_pEvent.Text = "";
			if (pItem is IJTXJob)
				Panel.SetJob(Read((IJTXJob)pItem));
			else if (pItem is IJTXJobType)
				Panel.SetJobType((IJTXJobType)pItem);
			else if (pItem is IJTXWorkflow)
				Panel.SetWorkflow((IJTXWorkflow)pItem);
			else if (pItem is List<IJTXJob>)
				Panel.SetJobs(((List<IJTXJob>)pItem).ConvertAll(Read));
			else
				Panel.SetJob(null);
		}

		public IJTXDatabase CurrentDatabase { get { return m_pDatabase; } }
		public string StatusMessage { get { return m_pStatus.Text; } set { m_pStatus.Text = value; } }
		public string EventMessage { get { return m_pEvent.Text; } }
		public void Suspend() { UseWaitCursor = true; }
		public void Resume() { UseWaitCursor = false; }

		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			List<object> pItems = new List<object>();
			HostForm pForm = new HostForm(SampleDatabase.Build(pItems), pItems);
			string sOpen = args.Length == 0 ? "" : args[0];
			if (sOpen == "--jobtype")
				sOpen = "Data edit";
			pForm.Load += (s, e) => pForm.Open(sOpen);
			Application.Run(pForm);
		}
	}
}
