// Stands in for the graph editor's tools (select, pan, zoom, marquee zoom, add edge, add node) and its tool manager.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ESRI.ArcGIS.JTX.AxTomSawyer;
using ESRI.ArcGIS.JTX.TomSawyer.ExtFactoryEx;

namespace ESRI.ArcGIS.JTX.TomSawyer
{
	/// <summary>Holds the root tool, the one that decides what the left mouse button does.</summary>
	public class TSToolManager
	{
		private readonly AxTSUnicodeGraphEditorControl m_pControl;
		private TSTool m_pRoot = new TSSelectTool();

		internal TSToolManager(AxTSUnicodeGraphEditorControl pControl) { m_pControl = pControl; }

		public TSTool rootTool
		{
			get { return m_pRoot; }
			set
			{
				m_pRoot = value ?? new TSSelectTool();
				m_pControl.Cursor = m_pRoot.cursor;
				m_pControl.Invalidate();
			}
		}
	}

	/// <summary>A left-button gesture handler; points are in graph coordinates, m_ptDown/m_ptNow in client ones.</summary>
	public abstract class TSTool
	{
		internal Point m_ptDown, m_ptNow;

		internal bool dragged { get { return Math.Abs(m_ptNow.X - m_ptDown.X) > 3 || Math.Abs(m_ptNow.Y - m_ptDown.Y) > 3; } }
		internal Rectangle band { get { return Rectangle.FromLTRB(Math.Min(m_ptDown.X, m_ptNow.X), Math.Min(m_ptDown.Y, m_ptNow.Y), Math.Max(m_ptDown.X, m_ptNow.X), Math.Max(m_ptDown.Y, m_ptNow.Y)); } }
		internal virtual Cursor cursor { get { return Cursors.Default; } }
		internal virtual void down(AxTSUnicodeGraphEditorControl c, PointF p) { }
		internal virtual void move(AxTSUnicodeGraphEditorControl c, PointF p) { }
		internal virtual void up(AxTSUnicodeGraphEditorControl c, PointF p) { }
		internal virtual void paint(AxTSUnicodeGraphEditorControl c, Graphics g) { }

		internal static Pen dashed()
		{
			return new Pen(Color.Gray) { DashStyle = DashStyle.Dash };
		}
	}

	/// <summary>Selects, moves, resizes and reconnects; a click without a drag raises leftMouseUpOnObject.</summary>
	public class TSSelectTool : TSTool
	{
		private enum Mode { None, Click, Move, Resize, Reconnect, Band }
		private Mode m_eMode;
		private bool m_bStarted, m_bRefused, m_bSelChanged;
		private PointF m_pStart;
		private TSGraphObject m_pHit;
		private TSNode m_pNode;
		private int m_iSX, m_iSY;
		private double m_dFixX, m_dFixY;
		private TSEdge m_pEdge;
		private bool m_bTarget;
		private TSPNode m_pBend;
		private readonly Dictionary<object, Point> m_pOrigins = new Dictionary<object, Point>();

		private static bool near(PointF a, double x, double y, double dTol)
		{
			return Math.Abs(a.X - x) <= dTol && Math.Abs(a.Y - y) <= dTol;
		}

		internal override void down(AxTSUnicodeGraphEditorControl c, PointF p)
		{
			TSDGraph gr = c.graph;
			double tol = c.tolerance * 1.5;
			m_bStarted = m_bRefused = m_bSelChanged = false;
			m_pStart = p;
			m_pHit = null;
			m_pBend = null;
			m_eMode = Mode.None;
			foreach (TSNode n in gr.m_pNodes)
				if (n.selected && (n.view as TSEShapeView)?.resizable != false)
					for (int sx = -1; sx <= 1; sx += 2)
						for (int sy = -1; sy <= 1; sy += 2)
							if (near(p, n.x + sx * n.width / 2.0, n.y + sy * n.height / 2.0, tol))
							{
								m_pNode = n;
								m_iSX = sx;
								m_iSY = sy;
								m_dFixX = n.x - sx * n.width / 2.0;
								m_dFixY = n.y - sy * n.height / 2.0;
								m_eMode = Mode.Resize;
								return;
							}
			foreach (TSEdge e in gr.m_pEdges)
			{
				if (!e.selected || e.view.disableDragEdge)
					continue;
				PointF[] pts = e.points();
				if (near(p, pts[0].X, pts[0].Y, tol) || near(p, pts[pts.Length - 1].X, pts[pts.Length - 1].Y, tol))
				{
					m_pEdge = e;
					m_bTarget = !near(p, pts[0].X, pts[0].Y, tol);
					m_eMode = Mode.Reconnect;
					return;
				}
				m_pBend = e.m_pBends.Find(b => near(p, b.x, b.y, tol));
				if (m_pBend != null)
				{
					m_pHit = e;
					m_eMode = Mode.Move;
					return;
				}
			}
			m_pHit = c.objectAt(p);
			bool bAdd = (Control.ModifierKeys & (Keys.Control | Keys.Shift)) != 0;
			if (m_pHit == null)
			{
				if (!bAdd && gr.selection().Count > 0)
				{
					gr.deselectAll(null);
					m_bSelChanged = true;
				}
				m_eMode = Mode.Band;
			}
			else
			{
				if (bAdd || !m_pHit.selected)
				{
					if (!bAdd)
						gr.deselectAll(null);
					m_pHit.selected = !m_pHit.selected;
					m_bSelChanged = true;
				}
				m_eMode = m_pHit is TSNode && m_pHit.selected ? Mode.Move : Mode.Click;
			}
			c.Invalidate();
		}

		/// <summary>Remembers where the selected nodes, and the bends between two of them, start from.</summary>
		private void collectOrigins(TSDGraph gr)
		{
			m_pOrigins.Clear();
			if (m_pBend != null)
			{
				m_pOrigins[m_pBend] = new Point(m_pBend.x, m_pBend.y);
				return;
			}
			foreach (TSNode n in gr.m_pNodes)
				if (n.selected)
					m_pOrigins[n] = new Point(n.x, n.y);
			foreach (TSEdge e in gr.m_pEdges)
				if (e.m_pSource.selected && e.m_pTarget.selected)
					foreach (TSPNode b in e.m_pBends)
						m_pOrigins[b] = new Point(b.x, b.y);
		}

		internal override void move(AxTSUnicodeGraphEditorControl c, PointF p)
		{
			if (m_eMode == Mode.None || m_eMode == Mode.Click || !dragged && !m_bStarted)
				return;
			bool bFirst = !m_bStarted;
			m_bStarted = true;
			if (m_eMode == Mode.Move)
			{
				if (bFirst)
				{
					m_bRefused = c.firePreMove();
					collectOrigins(c.graph);
				}
				if (m_bRefused)
					return;
				int dx = (int)Math.Round(p.X - m_pStart.X), dy = (int)Math.Round(p.Y - m_pStart.Y);
				foreach (KeyValuePair<object, Point> kv in m_pOrigins)
				{
					if (kv.Key is TSNode)
						((TSNode)kv.Key).moveTo(kv.Value.X + dx, kv.Value.Y + dy, true);
					else
					{
						((TSPNode)kv.Key).x = kv.Value.X + dx;
						((TSPNode)kv.Key).y = kv.Value.Y + dy;
					}
				}
			}
			else if (m_eMode == Mode.Resize)
			{
				if (bFirst)
					m_bRefused = c.firePreResize(m_pNode);
				if (m_bRefused)
					return;
				double w = Math.Max(10, m_iSX * (p.X - m_dFixX)), h = Math.Max(10, m_iSY * (p.Y - m_dFixY));
				m_pNode.width = (int)Math.Round(w);
				m_pNode.height = (int)Math.Round(h);
				m_pNode.moveTo((int)Math.Round(m_dFixX + m_iSX * w / 2), (int)Math.Round(m_dFixY + m_iSY * h / 2), true);
			}
			c.Invalidate();
		}

		internal override void up(AxTSUnicodeGraphEditorControl c, PointF p)
		{
			move(c, p);
			Mode eMode = m_eMode;
			m_eMode = Mode.None;
			if (!m_bStarted)
			{
				if (m_pHit != null)
					c.fireLeftUp(m_pHit);
			}
			else if (eMode == Mode.Move && !m_bRefused)
				c.firePostMove();
			else if (eMode == Mode.Resize && !m_bRefused)
				c.firePostResize(m_pNode);
			else if (eMode == Mode.Reconnect)
				reconnect(c, c.nodeAt(p));
			else if (eMode == Mode.Band)
			{
				PointF a = c.toGraph(band.Location), b = c.toGraph(new Point(band.Right, band.Bottom));
				foreach (TSNode n in c.graph.m_pNodes)
					if (n.x - n.width / 2.0 >= a.X && n.x + n.width / 2.0 <= b.X && n.y + n.height / 2.0 <= a.Y && n.y - n.height / 2.0 >= b.Y)
					{
						n.selected = true;
						m_bSelChanged = true;
					}
			}
			if (m_bSelChanged)
				c.firePostSelect();
			c.Invalidate();
		}

		/// <summary>Moves the dragged end onto pNode unless preReconnectEdge refuses; a postReconnectEdge refusal puts it back.</summary>
		private void reconnect(AxTSUnicodeGraphEditorControl c, TSNode pNode)
		{
			TSNode pOld = m_bTarget ? m_pEdge.m_pTarget : m_pEdge.m_pSource;
			if (pNode == null || pNode == pOld || c.firePreReconnect(m_pEdge, pNode, m_bTarget))
				return;
			if (m_bTarget)
				m_pEdge.m_pTarget = pNode;
			else
				m_pEdge.m_pSource = pNode;
			if (c.firePostReconnect(m_pEdge, pNode, m_bTarget))
			{
				if (m_bTarget)
					m_pEdge.m_pTarget = pOld;
				else
					m_pEdge.m_pSource = pOld;
			}
		}

		internal override void paint(AxTSUnicodeGraphEditorControl c, Graphics g)
		{
			if (!m_bStarted)
				return;
			using (Pen p = dashed())
			{
				if (m_eMode == Mode.Band)
					g.DrawRectangle(p, band);
				else if (m_eMode == Mode.Reconnect)
				{
					TSNode pFixed = m_bTarget ? m_pEdge.m_pSource : m_pEdge.m_pTarget;
					g.DrawLine(p, c.view.P(pFixed.x, pFixed.y), m_ptNow);
				}
			}
		}
	}

	/// <summary>Dragging scrolls the view.</summary>
	public class TSPanTool : TSTool
	{
		private double m_dX, m_dY;

		internal override Cursor cursor { get { return Cursors.Hand; } }

		internal override void down(AxTSUnicodeGraphEditorControl c, PointF p)
		{
			m_dX = c.centerX;
			m_dY = c.centerY;
		}

		internal override void move(AxTSUnicodeGraphEditorControl c, PointF p)
		{
			double z = c.zoomLevel();
			c.center(m_dX - (m_ptNow.X - m_ptDown.X) / z, m_dY + (m_ptNow.Y - m_ptDown.Y) / z);
		}
	}

	/// <summary>Dragging up zooms in, dragging down zooms out; each 100 pixels doubles or halves.</summary>
	public class TSZoomTool : TSTool
	{
		private double m_dZoom;

		internal override Cursor cursor { get { return Cursors.SizeNS; } }

		internal override void down(AxTSUnicodeGraphEditorControl c, PointF p)
		{
			m_dZoom = c.zoomLevel();
		}

		internal override void move(AxTSUnicodeGraphEditorControl c, PointF p)
		{
			c.zoom(m_dZoom * Math.Pow(2, (m_ptDown.Y - m_ptNow.Y) / 100.0));
		}
	}

	/// <summary>The dragged rectangle fills the view; a click zooms in twice about the point.</summary>
	public class TSMarqueeZoomTool : TSTool
	{
		private bool m_bDown;

		internal override Cursor cursor { get { return Cursors.Cross; } }

		internal override void down(AxTSUnicodeGraphEditorControl c, PointF p) { m_bDown = true; }

		internal override void move(AxTSUnicodeGraphEditorControl c, PointF p) { c.Invalidate(); }

		internal override void up(AxTSUnicodeGraphEditorControl c, PointF p)
		{
			m_bDown = false;
			if (dragged)
			{
				PointF a = c.toGraph(m_ptDown);
				c.fitRect(Math.Min(a.X, p.X), Math.Min(a.Y, p.Y), Math.Max(a.X, p.X), Math.Max(a.Y, p.Y), 0);
			}
			else
			{
				c.center(p.X, p.Y);
				c.zoom(c.zoomLevel() * 2);
			}
		}

		internal override void paint(AxTSUnicodeGraphEditorControl c, Graphics g)
		{
			if (m_bDown && dragged)
				using (Pen pen = dashed())
					g.DrawRectangle(pen, band);
		}
	}

	/// <summary>Press on one node and release on another to add an edge between them.</summary>
	public class TSAddEdgeTool : TSTool
	{
		private TSNode m_pFrom;

		internal override Cursor cursor { get { return Cursors.Cross; } }

		internal override void down(AxTSUnicodeGraphEditorControl c, PointF p) { m_pFrom = c.nodeAt(p); }

		internal override void move(AxTSUnicodeGraphEditorControl c, PointF p) { c.Invalidate(); }

		internal override void up(AxTSUnicodeGraphEditorControl c, PointF p)
		{
			TSNode pFrom = m_pFrom, pTo = c.nodeAt(p);
			m_pFrom = null;
			c.Invalidate();
			if (pFrom == null || pTo == null || pTo == pFrom)
				return;
			TSAddEdgeCmd pCmd = (TSAddEdgeCmd)c.factory.newCommand("TSAddEdgeCmd");
			pCmd.init(pFrom, pTo, null, null, true);
			c.graphManager.execute(pCmd);
		}

		internal override void paint(AxTSUnicodeGraphEditorControl c, Graphics g)
		{
			if (m_pFrom != null)
				using (Pen pen = dashed())
					g.DrawLine(pen, c.view.P(m_pFrom.x, m_pFrom.y), m_ptNow);
		}
	}

	/// <summary>A click on empty space adds a node with the default view, name and tooltip.</summary>
	public class TSAddNodeTool : TSTool
	{
		public string defaultNodeName { get; set; } = "";
		public string defaultToolTipText { get; set; } = "";

		internal override Cursor cursor { get { return Cursors.Cross; } }

		internal override void up(AxTSUnicodeGraphEditorControl c, PointF p)
		{
			if (dragged || c.objectAt(p) != null)
				return;
			TSAddNodeCmd pCmd = (TSAddNodeCmd)c.factory.newCommand("TSAddNodeCmd");
			pCmd.init(c.graph, (int)Math.Round(p.X), (int)Math.Round(p.Y), true);
			pCmd.m_sName = defaultNodeName;
			pCmd.m_sToolTip = defaultToolTipText;
			c.graphManager.execute(pCmd);
		}
	}
}
