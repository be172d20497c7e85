// Stand-in for the third-party WinForms suite's docking manager: dockable panes that can be closed and reopened.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinDock
{
	public class UltraDockManager : Component
	{
		private DefaultableBoolean m_eShowUnpinnedTabAreas = DefaultableBoolean.Default;
		internal readonly List<UnpinnedTabArea> m_pTabAreas = new List<UnpinnedTabArea>();

		public UltraDockManager(IContainer pContainer)
		{
			ControlPanes = new DockableControlPanesCollection();
			pContainer.Add(this);
		}

		public DockableControlPanesCollection ControlPanes { get; private set; }

		public DefaultableBoolean ShowUnpinnedTabAreas
		{
			get { return m_eShowUnpinnedTabAreas; }
			set
			{
				m_eShowUnpinnedTabAreas = value;
				foreach (UnpinnedTabArea pArea in m_pTabAreas)
					pArea.Visible = value != DefaultableBoolean.False;
			}
		}
	}

	public class DockableControlPanesCollection
	{
		private readonly List<DockableControlPane> m_pPanes = new List<DockableControlPane>();

		public void Add(DockableControlPane pPane) { m_pPanes.Add(pPane); }
		public int Count { get { return m_pPanes.Count; } }
		public DockableControlPane this[int index] { get { return m_pPanes[index]; } }
	}

	/// <summary>A docked control; closing it hides the docking area that holds it.</summary>
	public class DockableControlPane
	{
		private bool m_bClosed;

		public DockableControlPane(Control pControl)
		{
			Control = pControl;
		}

		public Control Control { get; private set; }

		public bool Closed
		{
			get { return m_bClosed; }
			set
			{
				m_bClosed = value;
				Control pHost = Control;
				while (pHost.Parent != null && !(pHost is WindowDockingArea))
					pHost = pHost.Parent;
				if (!(pHost is WindowDockingArea))
					pHost = Control;
				pHost.Visible = !value;
			}
		}
	}

	public class WindowDockingArea : Panel { }

	public class DockableWindow : Panel { }

	public class AutoHideControl : Panel
	{
		public AutoHideControl() { Visible = false; }
	}

	public class UnpinnedTabArea : Panel
	{
		private UltraDockManager m_pOwner;

		public UltraDockManager Owner
		{
			get { return m_pOwner; }
			set
			{
				m_pOwner = value;
				value.m_pTabAreas.Add(this);
			}
		}
	}
}
