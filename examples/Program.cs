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
				m_pItems.Items.Add(o is IJTXJob ? "Job " + ((IJTXJob)o).ID + ": " + ((IJTXJob)o).Name : "Job type: " + ((IJTXJobType)o).Name);
			m_pItems.SelectedIndexChanged += (s, e) => ShowItem(m_pObjects[m_pItems.SelectedIndex]);
			Controls.Add(pBar);
			StatusStrip pStatusBar = new StatusStrip();
			pStatusBar.Items.Add(m_pStatus);
			pStatusBar.Items.Add(m_pEvent);
			Controls.Add(pStatusBar);
			Panel.Attach(this);
			Panel.OnJobUpdated += (s, e) => m_pEvent.Text = "Job updated: " + Panel.Title;
			Panel.OnJobInvalidated += (s, e) => m_pEvent.Text = "Job " + e.JobID + " invalidated";
		}

		/// <summary>Selects a job or a job type by its name (or ID), or the first item.</summary>
		public void Open(string sName)
		{
			int i = 0;
			for (int j = 0; j < m_pObjects.Count; j++)
			{
				object o = m_pObjects[j];
				if (o is IJTXJob ? ((IJTXJob)o).Name == sName || ((IJTXJob)o).ID.ToString() == sName : ((IJTXJobType)o).Name == sName)
					i = j;
			}
			m_pItems.SelectedIndex = i;
		}

		void ShowItem(object pItem)
		{
			if (pItem is IJTXJob)
				Panel.SetJob((IJTXJob)pItem);
			else
				Panel.SetJobType((IJTXJobType)pItem);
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
