// Stand-in for the third-party WinForms suite's shared types: defaultable booleans, appearances and property-change notices.
using System;

namespace Infragistics.Win
{
	public enum DefaultableBoolean { Default, True, False }

	public class Appearance
	{
		private object m_pImage;
		internal event EventHandler Changed;

		public object Image
		{
			get { return m_pImage; }
			set
			{
				m_pImage = value;
				if (Changed != null)
					Changed(this, EventArgs.Empty);
			}
		}
	}

	/// <summary>One property change; Trigger is the change that caused it, nested as deep as it goes.</summary>
	public class PropChangeInfo
	{
		public PropChangeInfo(object pSource, object pPropId, PropChangeInfo pTrigger)
		{
			Source = pSource;
			PropId = pPropId;
			Trigger = pTrigger;
		}

		public object Source { get; private set; }
		public object PropId { get; private set; }
		public PropChangeInfo Trigger { get; private set; }
	}

	public class PropertyChangedEventArgs : EventArgs
	{
		public PropertyChangedEventArgs(PropChangeInfo pChangeInfo)
		{
			ChangeInfo = pChangeInfo;
		}

		public PropChangeInfo ChangeInfo { get; private set; }
	}

	public delegate void PropertyChangedEventHandler(object sender, PropertyChangedEventArgs e);
}
