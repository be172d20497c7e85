/*
 * Wraps a notification type for a combo box, showing its name and comparing by GUID without regard
 * to case, so an item equals another wrapper or a plain GUID string.
 */
using System;
using ESRI.ArcGIS.JTX;

namespace ESRI.ArcGIS.JTXUI
{
	/// <summary>
	/// A notification type in a combo box: shows its name and equals its GUID string.
	/// </summary>
	public class NotificationTypeDisplay
	{
		private IJTXNotificationType m_pNotificationType;

		public NotificationTypeDisplay(IJTXNotificationType pNotificationType)
		{
			m_pNotificationType = pNotificationType;
		}

		public string GUID
		{
			get { return m_pNotificationType.GUID; }
		}

		public override bool Equals(object obj)
		{
			NotificationTypeDisplay pOther = obj as NotificationTypeDisplay;
			string sGUID = pOther != null ? pOther.GUID : obj as string;
			return sGUID != null && string.Equals(GUID, sGUID, StringComparison.OrdinalIgnoreCase);
		}

		public override int GetHashCode()
		{
			// Upper-cased so that GUIDs differing only in letter case hash alike, as Equals
			// requires.
			return GUID == null ? 0 : GUID.ToUpperInvariant().GetHashCode();
		}

		public override string ToString()
		{
			return m_pNotificationType.Name;
		}
	}
}
