using ESRI.ArcGIS.JTX;

namespace ESRI.ArcGIS.JTXUI
{
	/// <summary>
	/// Holds the job a workflow panel shows and loads it into the panel.
	/// </summary>
	internal class JobCache
	{
		private subpanelWorkflow m_pPanel;
		private IJTXJob m_pJob;

		public JobCache(subpanelWorkflow pPanel)
		{
			m_pPanel = pPanel;
		}

		public IJTXJob CachedJob
		{
			get { return m_pJob; }
			set { m_pJob = value; }
		}

		public bool IsJobCached
		{
			get { return m_pJob != null; }
		}

		/// <summary>
		/// Reads the cached job again from the database, unless its workflow has unsaved edits,
		/// and shows it in the panel.
		/// </summary>
		public void LoadCachedJob()
		{
			if (m_pJob == null)
				return;

			if (!m_pPanel.WorkflowDirty)
			{
				IJTXJob pJob = m_pPanel.Database.JobManager.GetJob(m_pJob.ID);
				if (pJob != null)
					m_pJob = pJob;
			}
			m_pPanel.LoadJob(m_pJob);
		}
	}
}
