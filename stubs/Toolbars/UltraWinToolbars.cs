// Stand-in for the third-party WinForms suite's toolbars manager: keyed toolbars of buttons, state buttons and colour pickers on ToolStrips.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolbars
{
	public enum PropertyIds { Tools, Tool, SelectedColor }

	public enum DockedPosition { Left, Right, Top, Bottom }

	public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);

	public class ToolClickEventArgs : EventArgs
	{
		public ToolClickEventArgs(ToolBase pTool) { Tool = pTool; }
		public ToolBase Tool { get; private set; }
	}

	public class UltraToolbarsManager : Component
	{
		internal readonly List<UltraToolbarsDockArea> m_pDockAreas = new List<UltraToolbarsDockArea>();

		public UltraToolbarsManager(IContainer pContainer)
		{
			Toolbars = new ToolbarsCollection(this);
			pContainer.Add(this);
		}

		public ToolbarsCollection Toolbars { get; private set; }

		public event ToolClickEventHandler ToolClick;
		public event PropertyChangedEventHandler PropertyChanged;

		internal void OnToolClick(ToolBase pTool)
		{
			if (ToolClick != null)
				ToolClick(this, new ToolClickEventArgs(pTool));
		}

		internal void OnPropertyChanged(PropChangeInfo pInfo)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(pInfo));
		}

		/// <summary>Puts each toolbar's strip into the dock area on its side.</summary>
		internal void Arrange()
		{
			for (int i = 0; i < Toolbars.Count; i++)
			{
				UltraToolbar pToolbar = Toolbars[i];
				foreach (UltraToolbarsDockArea pArea in m_pDockAreas)
				{
					if (pArea.DockedPosition == pToolbar.DockedPosition && pToolbar.m_pStrip.Parent != pArea)
						pArea.Controls.Add(pToolbar.m_pStrip);
				}
			}
		}
	}

	public class ToolbarsCollection
	{
		private readonly UltraToolbarsManager m_pManager;
		private readonly List<UltraToolbar> m_pToolbars = new List<UltraToolbar>();

		internal ToolbarsCollection(UltraToolbarsManager pManager) { m_pManager = pManager; }

		public void AddRange(params UltraToolbar[] pToolbars)
		{
			foreach (UltraToolbar pToolbar in pToolbars)
			{
				pToolbar.m_pManager = m_pManager;
				m_pToolbars.Add(pToolbar);
			}
			m_pManager.Arrange();
		}

		public int Count { get { return m_pToolbars.Count; } }
		public UltraToolbar this[int index] { get { return m_pToolbars[index]; } }
		/// <summary>
		/// A key that no toolbar has gives null in this stub, unlike the Infragistics collection,
		/// which throws for a missing key.
		/// </summary>
		public UltraToolbar this[string key] { get { return m_pToolbars.Find(t => t.Key == key); } }
	}

	public class UltraToolbar
	{
		internal readonly ToolStrip m_pStrip = new ToolStrip();
		internal UltraToolbarsManager m_pManager;
		private bool m_bVisible = true;

		public UltraToolbar(string key)
		{
			Key = key;
			DockedPosition = DockedPosition.Top;
			Tools = new ToolsCollection(this);
			m_pStrip.GripStyle = ToolStripGripStyle.Hidden;
			m_pStrip.Dock = DockStyle.None;
		}

		public string Key { get; private set; }
		public DockedPosition DockedPosition { get; set; }
		public ToolsCollection Tools { get; private set; }

		public bool Visible
		{
			get { return m_bVisible; }
			set { m_bVisible = value; m_pStrip.Visible = value; }
		}
	}

	public class ToolsCollection
	{
		private readonly UltraToolbar m_pToolbar;
		private readonly List<ToolBase> m_pTools = new List<ToolBase>();

		internal ToolsCollection(UltraToolbar pToolbar) { m_pToolbar = pToolbar; }

		public void Add(ToolBase pTool)
		{
			pTool.m_pToolbar = m_pToolbar;
			m_pTools.Add(pTool);
			m_pToolbar.m_pStrip.Items.Add(pTool.Item);
		}

		public int Count { get { return m_pTools.Count; } }
		public ToolBase this[int index] { get { return m_pTools[index]; } }
		/// <summary>
		/// A key that no tool on this toolbar has gives null in this stub, unlike the Infragistics
		/// collection, which throws for a missing key.
		/// </summary>
		public ToolBase this[string key] { get { return m_pTools.Find(t => t.Key == key); } }
	}

	public class AppearancesSmall
	{
		public AppearancesSmall() { Appearance = new Appearance(); }
		public Appearance Appearance { get; private set; }
	}

	/// <summary>Caption, tooltip, state and small image of a tool, shown on its strip item.</summary>
	public class SharedProps
	{
		private readonly ToolStripItem m_pItem;
		private bool m_bEnabled = true;

		internal SharedProps(ToolStripItem pItem)
		{
			m_pItem = pItem;
			AppearancesSmall = new AppearancesSmall();
			AppearancesSmall.Appearance.Changed += delegate { m_pItem.Image = AppearancesSmall.Appearance.Image as Image; };
		}

		public AppearancesSmall AppearancesSmall { get; private set; }

		public string Caption
		{
			get { return m_pItem.Text; }
			set { m_pItem.Text = value; }
		}

		public string ToolTipText
		{
			get { return m_pItem.ToolTipText; }
			set { m_pItem.ToolTipText = value; }
		}

		public bool Enabled
		{
			get { return m_bEnabled; }
			set { m_bEnabled = value; m_pItem.Enabled = value; }
		}
	}

	public abstract class ToolBase
	{
		internal UltraToolbar m_pToolbar;

		protected ToolBase(string key, ToolStripItem pItem)
		{
			Key = key;
			Item = pItem;
			pItem.DisplayStyle = ToolStripItemDisplayStyle.Image;
			pItem.AutoToolTip = false;
			SharedProps = new SharedProps(pItem);
			if (pItem is ToolStripSplitButton)
				((ToolStripSplitButton)pItem).ButtonClick += delegate { PerformClick(); };
			else
				pItem.Click += delegate { PerformClick(); };
		}

		public string Key { get; private set; }
		public SharedProps SharedProps { get; private set; }
		internal ToolStripItem Item { get; private set; }

		internal UltraToolbarsManager Manager
		{
			get { return m_pToolbar == null ? null : m_pToolbar.m_pManager; }
		}

		/// <summary>Clicks the tool as the user would: an enabled tool raises the manager's ToolClick.</summary>
		public void PerformClick()
		{
			if (SharedProps.Enabled && Manager != null)
				Manager.OnToolClick(this);
		}
	}

	public class ButtonTool : ToolBase
	{
		public ButtonTool(string key) : base(key, new ToolStripButton()) { }
	}

	public class StateButtonTool : ToolBase
	{
		public StateButtonTool(string key) : base(key, new ToolStripButton()) { }

		public bool Checked
		{
			get { return ((ToolStripButton)Item).Checked; }
			set { ((ToolStripButton)Item).Checked = value; }
		}
	}

	/// <summary>A button with a drop-down of colours; picking one sets SelectedColor.</summary>
	public class PopupColorPickerTool : ToolBase
	{
		private static readonly Color[] s_pPalette = { Color.Black, Color.White, Color.Gray, Color.Red, Color.Orange, Color.Yellow, Color.Green, Color.Blue, Color.Purple };
		private Color m_pSelectedColor = Color.Black;

		public PopupColorPickerTool(string key) : base(key, new ToolStripSplitButton())
		{
			ToolStripSplitButton pButton = (ToolStripSplitButton)Item;
			foreach (Color pColor in s_pPalette)
			{
				Bitmap pSwatch = new Bitmap(16, 16);
				using (Graphics g = Graphics.FromImage(pSwatch))
					g.Clear(pColor);
				pButton.DropDownItems.Add(pColor.Name, pSwatch, delegate { SelectedColor = pColor; });
			}
			pButton.DropDownItems.Add("...", null, delegate
			{
				using (ColorDialog pDialog = new ColorDialog())
				{
					pDialog.Color = m_pSelectedColor;
					if (pDialog.ShowDialog() == DialogResult.OK)
						SelectedColor = pDialog.Color;
				}
			});
		}

		/// <summary>Setting it raises the manager's PropertyChanged with the change nested as manager, tool, colour.</summary>
		public Color SelectedColor
		{
			get { return m_pSelectedColor; }
			set
			{
				m_pSelectedColor = value;
				if (Manager != null)
					Manager.OnPropertyChanged(new PropChangeInfo(Manager, PropertyIds.Tools,
						new PropChangeInfo(this, PropertyIds.Tool, new PropChangeInfo(this, PropertyIds.SelectedColor, null))));
			}
		}
	}

	/// <summary>The strip area on one side of the container holding the toolbars docked there.</summary>
	public class UltraToolbarsDockArea : FlowLayoutPanel
	{
		private DockedPosition m_eDockedPosition;
		private UltraToolbarsManager m_pManager;

		public UltraToolbarsDockArea()
		{
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
		}

		public DockedPosition DockedPosition
		{
			get { return m_eDockedPosition; }
			set
			{
				m_eDockedPosition = value;
				bool bSide = value == DockedPosition.Left || value == DockedPosition.Right;
				Dock = value == DockedPosition.Left ? DockStyle.Left : value == DockedPosition.Right ? DockStyle.Right :
					value == DockedPosition.Top ? DockStyle.Top : DockStyle.Bottom;
				FlowDirection = bSide ? FlowDirection.TopDown : FlowDirection.LeftToRight;
			}
		}

		public UltraToolbarsManager ToolbarsManager
		{
			get { return m_pManager; }
			set
			{
				m_pManager = value;
				value.m_pDockAreas.Add(this);
				value.Arrange();
			}
		}
	}
}
