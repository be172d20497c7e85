// Stands in for the graph editor control: shows the graph, zooms, pans, edits by mouse and keyboard, raises the editor events and prints.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using ESRI.ArcGIS.JTX.TomSawyer;
using ESRI.ArcGIS.JTX.TomSawyer.ExtFactoryEx;

namespace ESRI.ArcGIS.JTX.AxTomSawyer
{
	/// <summary>Maps graph coordinates (y up) to device coordinates (y down); fz scales the font.</summary>
	internal struct Xf
	{
		public double z, fz, cx, cy, mx, my;

		public PointF P(double x, double y)
		{
			return new PointF((float)((x - cx) * z + mx), (float)(my - (y - cy) * z));
		}

		/// <summary>The device rectangle of a box centred on (x, y).</summary>
		public RectangleF R(double x, double y, double w, double h)
		{
			PointF c = P(x, y);
			return new RectangleF(c.X - (float)(w * z / 2), c.Y - (float)(h * z / 2), (float)Math.Max(1, w * z), (float)Math.Max(1, h * z));
		}
	}

	public class AxTSUnicodeGraphEditorControl : Control
	{
		private static readonly TSEShapeView s_pPlainView = new TSEShapeView();
		private static readonly StringFormat s_pCentered = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center, FormatFlags = StringFormatFlags.NoClip };
		private readonly TSEditorFactory m_pFactory = new TSEditorFactory();
		private readonly TSDGraph m_pGraph;
		private readonly TSGraphManager m_pManager;
		private readonly TSToolManager m_pToolManager;
		private readonly ToolTip m_pTip = new ToolTip();
		private double m_dZoom = 1, m_dCX, m_dCY;
		private bool m_bSkipGesture;
		private TextBox m_pEditor;
		private TSGraphObject m_pEdited;
		private PageSettings m_pPageSettings;

		public AxTSUnicodeGraphEditorControl()
		{
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint |
				ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
			BackColor = Color.White;
			TabStop = true;
			m_pGraph = new TSDGraph(m_pFactory);
			m_pManager = new TSGraphManager(this);
			m_pToolManager = new TSToolManager(this);
		}

		#region Events
		public event _DTSGraphEditorEvents_rightMouseDownOnObjectEventHandler rightMouseDownOnObject;
		public event _DTSGraphEditorEvents_rightMouseUpOnObjectEventHandler rightMouseUpOnObject;
		public event _DTSGraphEditorEvents_leftMouseUpOnObjectEventHandler leftMouseUpOnObject;
		public event _DTSGraphEditorEvents_postAddObjectEventHandler postAddObject;
		public event _DTSGraphEditorEvents_preDeleteObjectEventHandler preDeleteObject;
		public event _DTSGraphEditorEvents_postDeleteObjectsEventHandler postDeleteObjects;
		public event _DTSGraphEditorEvents_doubleClickOnObjectEventHandler doubleClickOnObject;
		public event _DTSGraphEditorEvents_preMoveObjectsEventHandler preMoveObjects;
		public event _DTSGraphEditorEvents_postMoveObjectsEventHandler postMoveObjects;
		public event _DTSGraphEditorEvents_preResizeObjectEventHandler preResizeObject;
		public event _DTSGraphEditorEvents_postResizeObjectEventHandler postResizeObject;
		public event _DTSGraphEditorEvents_preReconnectEdgeEventHandler preReconnectEdge;
		public event _DTSGraphEditorEvents_postReconnectEdgeEventHandler postReconnectEdge;
		public event _DTSGraphEditorEvents_mouseMoveOnObjectEventHandler mouseMoveOnObject;
		public event _DTSGraphEditorEvents_postSelectEventHandler postSelect;

		// Each fire method raises its event and, for the pre events, returns whether a handler refused.
		internal void firePostAdd(TSGraphObject o) { postAddObject?.Invoke(this, new _DTSGraphEditorEvents_postAddObjectEvent { graphObject = o }); }
		internal void fireLeftUp(TSGraphObject o) { leftMouseUpOnObject?.Invoke(this, new _DTSGraphEditorEvents_leftMouseUpOnObjectEvent { graphObject = o }); }
		internal void firePostSelect() { postSelect?.Invoke(this, new _DTSGraphEditorEvents_postSelectEvent()); }
		internal void firePostMove() { postMoveObjects?.Invoke(this, new _DTSGraphEditorEvents_postMoveObjectsEvent()); }
		internal void firePostResize(TSNode n) { postResizeObject?.Invoke(this, new _DTSGraphEditorEvents_postResizeObjectEvent { graphObject = n }); }

		internal bool firePreMove()
		{
			_DTSGraphEditorEvents_preMoveObjectsEvent e = new _DTSGraphEditorEvents_preMoveObjectsEvent();
			preMoveObjects?.Invoke(this, e);
			return e.handled;
		}

		internal bool firePreResize(TSNode n)
		{
			_DTSGraphEditorEvents_preResizeObjectEvent e = new _DTSGraphEditorEvents_preResizeObjectEvent { graphObject = n };
			preResizeObject?.Invoke(this, e);
			return e.handled;
		}

		internal bool firePreReconnect(TSEdge pEdge, TSNode pNode, bool bTarget)
		{
			_DTSGraphEditorEvents_preReconnectEdgeEvent e = new _DTSGraphEditorEvents_preReconnectEdgeEvent { graphObject = pEdge, edge = pEdge, newNode = pNode, reconnectingTarget = bTarget };
			preReconnectEdge?.Invoke(this, e);
			return e.handled;
		}

		internal bool firePostReconnect(TSEdge pEdge, TSNode pNode, bool bTarget)
		{
			_DTSGraphEditorEvents_postReconnectEdgeEvent e = new _DTSGraphEditorEvents_postReconnectEdgeEvent { graphObject = pEdge, edge = pEdge, newNode = pNode, reconnectingTarget = bTarget };
			postReconnectEdge?.Invoke(this, e);
			return e.handled;
		}
		#endregion

		#region Graph and view
		public TSDGraph graph { get { return m_pGraph; } }
		public TSDGraph selectedGraph { get { return m_pGraph; } }
		public TSGraphManager graphManager { get { return m_pManager; } }
		public TSEditorFactory factory { get { return m_pFactory; } }
		public TSToolManager toolManager { get { return m_pToolManager; } }

		public void invalidate(bool bRedraw)
		{
			Invalidate();
		}

		public double zoomLevel()
		{
			return m_dZoom;
		}

		public void zoom(double dLevel)
		{
			m_dZoom = Math.Max(0.05, Math.Min(20, dLevel));
			Invalidate();
		}

		public void centerPageAt(int x, int y)
		{
			center(x, y);
		}

		/// <summary>Centres the graph's bounds and zooms so they fill the window.</summary>
		public void fitInWindow()
		{
			TSRect r = m_pGraph.getBoundingRect(true);
			if (m_pGraph.m_pNodes.Count == 0)
				center(0, 0);
			else
				fitRect(r.left, r.bottom, r.right, r.top, 20);
		}

		/// <summary>Turns a point in client coordinates into graph coordinates.</summary>
		public Point ClientToGraph(Point pClient)
		{
			return Point.Round(toGraph(pClient));
		}

		internal double centerX { get { return m_dCX; } }
		internal double centerY { get { return m_dCY; } }
		internal double tolerance { get { return 4 / m_dZoom; } }
		internal Xf view { get { place(); return new Xf { z = m_dZoom, fz = m_dZoom, cx = m_dCX, cy = m_dCY, mx = ClientSize.Width / 2.0, my = ClientSize.Height / 2.0 }; } }

		internal void center(double x, double y)
		{
			m_dCX = x;
			m_dCY = y;
			m_pGraph.m_bPlaced = m_pGraph.m_pNodes.Count > 0;
			Invalidate();
		}

		/// <summary>A graph that gets content after the view was centred on nothing is shown centred on its bounds.</summary>
		private void place()
		{
			if (m_pGraph.m_bPlaced || m_pGraph.m_pNodes.Count == 0)
				return;
			TSRect r = m_pGraph.getBoundingRect(true);
			center((r.left + r.right) / 2.0, (r.top + r.bottom) / 2.0);
		}

		internal void fitRect(double l, double b, double r, double t, int iMargin)
		{
			center((l + r) / 2, (b + t) / 2);
			int w = ClientSize.Width - 2 * iMargin, h = ClientSize.Height - 2 * iMargin;
			if (w > 0 && h > 0)
				zoom(Math.Min(w / Math.Max(1, r - l), h / Math.Max(1, t - b)));
		}

		internal PointF toGraph(Point p)
		{
			place();
			return new PointF((float)((p.X - ClientSize.Width / 2.0) / m_dZoom + m_dCX), (float)(m_dCY - (p.Y - ClientSize.Height / 2.0) / m_dZoom));
		}

		/// <summary>The topmost label, node or edge at a graph point, or null.</summary>
		internal TSGraphObject objectAt(PointF p)
		{
			List<TSEdgeLabel> pLabels = m_pGraph.labels();
			for (int i = pLabels.Count - 1; i >= 0; i--)
				if (pLabels[i].bounds().Contains(p))
					return pLabels[i];
			TSNode pNode = nodeAt(p);
			if (pNode != null)
				return pNode;
			for (int i = m_pGraph.m_pEdges.Count - 1; i >= 0; i--)
				if (m_pGraph.m_pEdges[i].near(p, tolerance))
					return m_pGraph.m_pEdges[i];
			return null;
		}

		internal TSNode nodeAt(PointF p)
		{
			for (int i = m_pGraph.m_pNodes.Count - 1; i >= 0; i--)
				if (m_pGraph.m_pNodes[i].contains(p, 0))
					return m_pGraph.m_pNodes[i];
			return null;
		}
		#endregion

		#region Painting
		private static Color color(int iWin32)
		{
			return ColorTranslator.FromWin32(iWin32);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			draw(e.Graphics, view, true);
			m_pToolManager.rootTool.paint(this, e.Graphics);
		}

		/// <summary>Draws edges, then nodes, then edge labels, and the selection handles when asked.</summary>
		internal void draw(Graphics g, Xf v, bool bHandles)
		{
			g.SmoothingMode = SmoothingMode.AntiAlias;
			float fSize = (float)(DefaultFont.SizeInPoints * v.fz);
			Font f = fSize >= 2 ? new Font(DefaultFont.FontFamily, fSize, DefaultFont.Style, GraphicsUnit.Point) : null;
			try
			{
				foreach (TSEdge e in m_pGraph.m_pEdges)
					drawEdge(g, v, e, bHandles);
				foreach (TSNode n in m_pGraph.m_pNodes)
					drawNode(g, v, n, f, bHandles);
				foreach (TSEdgeLabel l in m_pGraph.labels())
				{
					RectangleF b = l.bounds();
					RectangleF r = v.R(l.x, l.y, b.Width, b.Height);
					if (l.name.Length > 0)
						using (Brush pBack = new SolidBrush(BackColor))
							g.FillRectangle(pBack, r);
					if (f != null)
						using (Brush pText = new SolidBrush(color(l.view.nameColor)))
							g.DrawString(l.name, f, pText, new PointF(r.X + r.Width / 2, r.Y + r.Height / 2), s_pCentered);
					if (bHandles && l.selected)
						using (Pen p = new Pen(SystemColors.Highlight) { DashStyle = DashStyle.Dot })
							g.DrawRectangle(p, r.X, r.Y, r.Width, r.Height);
				}
			}
			finally
			{
				f?.Dispose();
			}
		}

		private static void handle(Graphics g, PointF p)
		{
			g.FillRectangle(SystemBrushes.Highlight, p.X - 3, p.Y - 3, 6, 6);
		}

		private void drawEdge(Graphics g, Xf v, TSEdge e, bool bHandles)
		{
			PointF[] pts = Array.ConvertAll(e.points(), p => v.P(p.X, p.Y));
			using (Pen p = new Pen(color(e.view.color), (float)Math.Max(1, v.z)))
			{
				using (GraphicsPath path = new GraphicsPath())
				{
					if (e.view is TSECurvedEdgeView && pts.Length > 2)
						path.AddCurve(pts, 0.5f);
					else
						path.AddLines(pts);
					g.DrawPath(p, path);
				}
			}
			PointF a = pts[pts.Length - 1], b = pts[pts.Length - 2];
			double dx = a.X - b.X, dy = a.Y - b.Y, d = Math.Sqrt(dx * dx + dy * dy), len = 10 * v.z, w = 4 * v.z;
			if (d > 0)
			{
				dx /= d;
				dy /= d;
				PointF[] head = { a, new PointF((float)(a.X - dx * len - dy * w), (float)(a.Y - dy * len + dx * w)),
					new PointF((float)(a.X - dx * len + dy * w), (float)(a.Y - dy * len - dx * w)) };
				using (Brush br = new SolidBrush(color(e.view.arrowHeadColor)))
					g.FillPolygon(br, head);
			}
			if (bHandles && e.selected)
				foreach (PointF p in pts)
					handle(g, p);
		}

		private void drawNode(Graphics g, Xf v, TSNode n, Font f, bool bHandles)
		{
			TSEShapeView sv = n.view as TSEShapeView ?? s_pPlainView;
			RectangleF r = v.R(n.x, n.y, n.width, n.height);
			using (GraphicsPath path = outline(sv.shape, r))
			using (Brush br = new SolidBrush(color(sv.backgroundColor)))
			using (Pen p = new Pen(color(sv.borderColor), (float)Math.Max(1, sv.borderWidth * v.z)))
			{
				g.FillPath(br, path);
				if (sv.shape != TSENodeShape.TSEShapeText)
					g.DrawPath(p, path);
				if (sv.shape == TSENodeShape.DATABASE)
					g.DrawArc(p, r.X, r.Y, r.Width, r.Height / 5, 0, 180);
			}
			if (f != null)
				using (Brush br = new SolidBrush(color(sv.nameColor)))
					g.DrawString(n.name, f, br, r, s_pCentered);
			if (bHandles && n.selected)
				foreach (PointF p in new[] { r.Location, new PointF(r.Right, r.Top), new PointF(r.Left, r.Bottom), new PointF(r.Right, r.Bottom) })
					handle(g, p);
		}

		private static GraphicsPath outline(TSENodeShape eShape, RectangleF r)
		{
			GraphicsPath p = new GraphicsPath();
			float cx = r.X + r.Width / 2, cy = r.Y + r.Height / 2;
			switch (eShape)
			{
				case TSENodeShape.CAP:
					float d = Math.Min(r.Width, r.Height);
					p.AddArc(r.X, r.Y, d, r.Height, 90, 180);
					p.AddArc(r.Right - d, r.Y, d, r.Height, 270, 180);
					break;
				case TSENodeShape.DIAMOND:
					p.AddPolygon(new[] { new PointF(cx, r.Y), new PointF(r.Right, cy), new PointF(cx, r.Bottom), new PointF(r.X, cy) });
					break;
				case TSENodeShape.DOCUMENT:
					float w = r.Height / 8;
					p.AddLine(r.X, r.Y, r.Right, r.Y);
					p.AddLine(r.Right, r.Y, r.Right, r.Bottom - w);
					p.AddBezier(r.Right, r.Bottom - w, r.X + r.Width * 0.75f, r.Bottom - 3 * w, r.X + r.Width * 0.25f, r.Bottom + w, r.X, r.Bottom - w);
					break;
				case TSENodeShape.DATABASE:
					float e = r.Height / 5;
					p.AddArc(r.X, r.Y, r.Width, e, 180, 180);
					p.AddLine(r.Right, r.Y + e / 2, r.Right, r.Bottom - e / 2);
					p.AddArc(r.X, r.Bottom - e, r.Width, e, 0, 180);
					break;
				default:
					p.AddRectangle(r);
					break;
			}
			p.CloseFigure();
			return p;
		}
		#endregion

		#region Mouse and keyboard
		private void track(MouseEventArgs e, bool bDown)
		{
			if (bDown)
				m_pToolManager.rootTool.m_ptDown = e.Location;
			m_pToolManager.rootTool.m_ptNow = e.Location;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			endEdit(true);
			Focus();
			PointF p = toGraph(e.Location);
			// The second press of a double-click belongs to the double-click, not to the tool.
			m_bSkipGesture = e.Clicks > 1;
			if (e.Button == MouseButtons.Right)
			{
				TSGraphObject o = objectAt(p);
				if (o != null)
					rightMouseDownOnObject?.Invoke(this, new _DTSGraphEditorEvents_rightMouseDownOnObjectEvent { graphObject = o });
			}
			else if (e.Button == MouseButtons.Left && !m_bSkipGesture)
			{
				track(e, true);
				m_pToolManager.rootTool.down(this, p);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			PointF p = toGraph(e.Location);
			if (e.Button == MouseButtons.Left && !m_bSkipGesture)
			{
				track(e, false);
				m_pToolManager.rootTool.move(this, p);
			}
			else if (e.Button == MouseButtons.None)
			{
				TSGraphObject o = objectAt(p);
				_DTSGraphEditorEvents_mouseMoveOnObjectEvent ev = new _DTSGraphEditorEvents_mouseMoveOnObjectEvent { graphObject = o };
				if (o != null)
					mouseMoveOnObject?.Invoke(this, ev);
				string sTip = ev.handled ? "" : (o as TSNode)?.toolTipText ?? "";
				if (m_pTip.GetToolTip(this) != sTip)
					m_pTip.SetToolTip(this, sTip);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			PointF p = toGraph(e.Location);
			if (e.Button == MouseButtons.Right)
			{
				TSGraphObject o = objectAt(p);
				if (o != null)
					rightMouseUpOnObject?.Invoke(this, new _DTSGraphEditorEvents_rightMouseUpOnObjectEvent { graphObject = o });
			}
			else if (e.Button == MouseButtons.Left)
			{
				if (!m_bSkipGesture)
				{
					track(e, false);
					m_pToolManager.rootTool.up(this, p);
				}
				m_bSkipGesture = false;
			}
		}

		/// <summary>Raises doubleClickOnObject, then edits the name in place unless the view forbids it.</summary>
		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			TSGraphObject o = e.Button == MouseButtons.Left ? objectAt(toGraph(e.Location)) : null;
			if (o == null)
				return;
			doubleClickOnObject?.Invoke(this, new _DTSGraphEditorEvents_doubleClickOnObjectEvent { graphObject = o });
			TSNode n = o as TSNode;
			TSEdgeLabel l = o as TSEdgeLabel;
			if (n != null && !n.view.disableInPlaceEditing)
				beginEdit(o, view.R(n.x, n.y, n.width, n.height));
			else if (l != null && !l.view.disableInPlaceEditing)
				beginEdit(o, view.R(l.x, l.y, l.bounds().Width, l.bounds().Height));
		}

		/// <summary>The Delete key raises preDeleteObject; unless handled, the selection is removed and postDeleteObjects raised.</summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			List<TSGraphObject> pSel = m_pGraph.selection();
			if (e.KeyCode != Keys.Delete || pSel.Count == 0)
				return;
			_DTSGraphEditorEvents_preDeleteObjectEvent ev = new _DTSGraphEditorEvents_preDeleteObjectEvent { graphObject = pSel[0] };
			preDeleteObject?.Invoke(this, ev);
			if (ev.handled)
				return;
			foreach (TSGraphObject o in pSel)
			{
				if (o is TSEdgeLabel)
					((TSEdgeLabel)o).m_pEdge.m_pLabels.Remove((TSEdgeLabel)o);
				else if (o is TSEdge)
					m_pGraph.removeEdge((TSEdge)o);
			}
			foreach (TSGraphObject o in pSel)
				if (o is TSNode)
					m_pGraph.removeNode((TSNode)o);
			Invalidate();
			postDeleteObjects?.Invoke(this, new _DTSGraphEditorEvents_postDeleteObjectsEvent());
		}

		private void beginEdit(TSGraphObject o, RectangleF r)
		{
			m_pEdited = o;
			m_pEditor = new TextBox { Multiline = true, Text = o.name.Replace("\n", "\r\n"), Bounds = Rectangle.Round(r) };
			m_pEditor.Width = Math.Max(m_pEditor.Width, 60);
			m_pEditor.Height = Math.Max(m_pEditor.Height, 20);
			m_pEditor.KeyDown += (s, e) =>
			{
				if (e.KeyCode == Keys.Enter && !e.Shift || e.KeyCode == Keys.Escape)
				{
					e.SuppressKeyPress = true;
					endEdit(e.KeyCode == Keys.Enter);
				}
			};
			m_pEditor.LostFocus += (s, e) => endEdit(true);
			Controls.Add(m_pEditor);
			m_pEditor.Focus();
			m_pEditor.SelectAll();
		}

		private void endEdit(bool bKeep)
		{
			TextBox t = m_pEditor;
			if (t == null)
				return;
			m_pEditor = null;
			if (bKeep)
				m_pEdited.name = t.Text.Replace("\r\n", "\n");
			Controls.Remove(t);
			t.Dispose();
			Invalidate();
		}
		#endregion

		#region Printing
		private PageSettings pageSettings()
		{
			return m_pPageSettings ?? (m_pPageSettings = new PageSettings());
		}

		/// <summary>Shows the page setup dialog; the settings chosen are used by print.</summary>
		public void printSetup()
		{
			using (PageSetupDialog d = new PageSetupDialog())
			{
				d.PageSettings = pageSettings();
				d.ShowDialog(this);
			}
		}

		/// <summary>Shows the print dialog, then on OK prints the whole diagram on one page, scaled down to fit the margins when needed; drawn in points, shapes and text at one scale.</summary>
		public void print()
		{
			using (PrintDialog pDialog = new PrintDialog { PrinterSettings = pageSettings().PrinterSettings })
			using (PrintDocument d = new PrintDocument())
			{
				if (pDialog.ShowDialog(this) != DialogResult.OK)
					return;
				d.DocumentName = Text;
				d.PrinterSettings = pageSettings().PrinterSettings;
				d.DefaultPageSettings = pageSettings();
				d.PrintController = new StandardPrintController();
				d.PrintPage += (s, e) =>
				{
					TSRect r = m_pGraph.getBoundingRect(true);
					Rectangle m = e.MarginBounds;
					double z = Math.Min(1, Math.Min(m.Width / (double)Math.Max(1, r.width), m.Height / (double)Math.Max(1, r.height)));
					e.Graphics.PageUnit = GraphicsUnit.Point;
					draw(e.Graphics, new Xf { z = z * 0.72, fz = z * 0.72, cx = (r.left + r.right) / 2.0, cy = (r.top + r.bottom) / 2.0, mx = (m.X + m.Width / 2.0) * 0.72, my = (m.Y + m.Height / 2.0) * 0.72 }, false);
				};
				d.Print();
			}
		}
		#endregion
	}
}
