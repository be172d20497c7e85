using System;
using ESRI.ArcGIS.JTX;

namespace ESRI.ArcGIS.JTXUI
{
	/// <summary>
	/// A status in a combo box: shows the status name, or nothing for a null status.
	/// </summary>
	public class StatusEntry
	{
		private IJTXStatus m_pStatus;

		public StatusEntry(IJTXStatus pStatus)
		{
			m_pStatus = pStatus;
		}

		public IJTXStatus Status
		{
			get { return m_pStatus; }
		}

		public override string ToString()
		{
			return m_pStatus != null ? m_pStatus.Name : "";
		}
	}
}
