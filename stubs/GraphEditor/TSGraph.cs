// Stands in for the graph editor's object model: graph, nodes, edges, labels, bends, views, factory and commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.JTX.AxTomSawyer;
using ESRI.ArcGIS.JTX.TomSawyer.ExtFactoryEx;

namespace ESRI.ArcGIS.JTX.TomSawyer
{
	public enum TSNameFitMode { TSNameFitNone, FIT_BEST }
	public enum TSLabelOrientation { TSLOEdgeVertical }

	/// <summary>A snapshot list of graph objects; the graph may change while it is walked.</summary>
	public class TSDList : IEnumerable
	{
		private readonly List<object> m_pItems = new List<object>();

		internal TSDList(IEnumerable pItems)
		{
			foreach (object o in pItems)
				m_pItems.Add(o);
		}

		public int length { get { return m_pItems.Count; } }

		public IEnumerator GetEnumerator() { return m_pItems.GetEnumerator(); }
	}

	/// <summary>Graph coordinates have y growing upwards, so top is the larger y.</summary>
	public class TSRect
	{
		public int left, right, top, bottom;
		public int width { get { return right - left; } }
		public int height { get { return top - bottom; } }
	}

	public class TSConnector { }

	public abstract class TSGraphObject
	{
		internal TSDGraph m_pGraph;
		private string m_sName = "";

		public int ID { get; internal set; }
		public object userObject { get; set; }
		public int userField { get; set; }
		public bool selected { get; internal set; }
		public virtual string name { get { return m_sName; } set { m_sName = value ?? ""; } }
		public virtual bool isNode() { return false; }
		public virtual bool isEdge() { return false; }
		public virtual bool isEdgeLabel() { return false; }

		internal static Size measure(string s)
		{
			return TextRenderer.MeasureText(s.Length == 0 ? " " : s, Control.DefaultFont);
		}
	}

	/// <summary>A node; x and y are its centre.</summary>
	public abstract class TSNode : TSGraphObject
	{
		public int x { get; set; }
		public int y { get; set; }
		public int width { get; set; }
		public int height { get; set; }
		public string toolTipText { get; set; }
		public TSNodeView view { get; internal set; }

		public override bool isNode() { return true; }

		public override string name
		{
			get { return base.name; }
			set
			{
				base.name = value;
				TSEShapeView pView = view as TSEShapeView;
				if (pView != null && pView.fitToNameMode == TSNameFitMode.FIT_BEST)
				{
					Size s = measure(base.name);
					width = Math.Max(width, s.Width + 10);
					height = Math.Max(height, s.Height + 6);
				}
			}
		}

		public void moveTo(int x, int y, bool bRedraw)
		{
			this.x = x;
			this.y = y;
		}

		internal bool contains(PointF p, double dTol)
		{
			return Math.Abs(p.X - x) <= width / 2.0 + dTol && Math.Abs(p.Y - y) <= height / 2.0 + dTol;
		}

		/// <summary>Where the line from the centre towards (tx, ty) leaves the node's outline.</summary>
		internal PointF clip(double tx, double ty)
		{
			double dx = tx - x, dy = ty - y;
			if (dx == 0 && dy == 0 || contains(new PointF((float)tx, (float)ty), 0))
				return new PointF(x, y);
			double w = Math.Max(width, 1) / 2.0, h = Math.Max(height, 1) / 2.0, t;
			TSEShapeView pView = view as TSEShapeView;
			if (pView != null && pView.shape == TSENodeShape.DIAMOND)
				t = 1 / (Math.Abs(dx) / w + Math.Abs(dy) / h);
			else
				t = Math.Min(dx == 0 ? double.MaxValue : w / Math.Abs(dx), dy == 0 ? double.MaxValue : h / Math.Abs(dy));
			return new PointF((float)(x + dx * t), (float)(y + dy * t));
		}
	}

	public class TSBNode : TSNode { }
	public class TSDNode : TSBNode { }

	/// <summary>A bend of an edge.</summary>
	public class TSPNode
	{
		public int x { get; set; }
		public int y { get; set; }
	}

	public class TSEdge : TSGraphObject
	{
		internal TSNode m_pSource, m_pTarget;
		internal readonly List<TSPNode> m_pBends = new List<TSPNode>();
		internal readonly List<TSEdgeLabel> m_pLabels = new List<TSEdgeLabel>();

		public TSNode sourceNode { get { return m_pSource; } }
		public TSNode targetNode { get { return m_pTarget; } }
		public TSNode toNode { get { return m_pTarget; } }
		public TSConnector fromConnector { get; set; }
		public TSConnector toConnector { get; set; }
		public TSEdgeView view { get; internal set; }
		public TSDList labelList { get { return new TSDList(m_pLabels); } }

		public override bool isEdge() { return true; }

		public TSEdgeLabel addLabel(string sName)
		{
			TSDEdgeLabel pLabel = new TSDEdgeLabel();
			pLabel.m_pEdge = this;
			pLabel.m_pGraph = m_pGraph;
			pLabel.ID = m_pGraph.nextID();
			pLabel.name = sName;
			m_pLabels.Add(pLabel);
			return pLabel;
		}

		/// <summary>Adds a bend after pAfter, or as the first bend when pAfter is null.</summary>
		public void addBendAfter(TSPNode pAfter, int x, int y, bool bRedraw)
		{
			m_pBends.Insert(m_pBends.IndexOf(pAfter) + 1, new TSPNode { x = x, y = y });
		}

		public TSPNode pathNodeAtPoint(int x, int y)
		{
			return m_pBends.Find(p => p.x == x && p.y == y);
		}

		/// <summary>The bends in order from source to target.</summary>
		public TSDList buildPathNodeList()
		{
			return new TSDList(m_pBends);
		}

		/// <summary>The drawn line: the clipped source end, the bends, the clipped target end.</summary>
		internal PointF[] points()
		{
			PointF[] pts = new PointF[m_pBends.Count + 2];
			for (int i = 0; i < m_pBends.Count; i++)
				pts[i + 1] = new PointF(m_pBends[i].x, m_pBends[i].y);
			PointF pFirst = m_pBends.Count > 0 ? pts[1] : new PointF(m_pTarget.x, m_pTarget.y);
			PointF pLast = m_pBends.Count > 0 ? pts[m_pBends.Count] : new PointF(m_pSource.x, m_pSource.y);
			pts[0] = m_pSource.clip(pFirst.X, pFirst.Y);
			pts[pts.Length - 1] = m_pTarget.clip(pLast.X, pLast.Y);
			return pts;
		}

		internal static double distance(PointF p, PointF a, PointF b)
		{
			double dx = b.X - a.X, dy = b.Y - a.Y, l = dx * dx + dy * dy;
			double t = l == 0 ? 0 : Math.Max(0, Math.Min(1, ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / l));
			double ex = a.X + t * dx - p.X, ey = a.Y + t * dy - p.Y;
			return Math.Sqrt(ex * ex + ey * ey);
		}

		internal bool near(PointF p, double dTol)
		{
			PointF[] pts = points();
			for (int i = 1; i < pts.Length; i++)
				if (distance(p, pts[i - 1], pts[i]) <= dTol)
					return true;
			return false;
		}

		/// <summary>The point halfway along the drawn line.</summary>
		internal PointF middle()
		{
			PointF[] pts = points();
			double dTotal = 0;
			for (int i = 1; i < pts.Length; i++)
				dTotal += Math.Sqrt(Math.Pow(pts[i].X - pts[i - 1].X, 2) + Math.Pow(pts[i].Y - pts[i - 1].Y, 2));
			double dLeft = dTotal / 2;
			for (int i = 1; i < pts.Length; i++)
			{
				double d = Math.Sqrt(Math.Pow(pts[i].X - pts[i - 1].X, 2) + Math.Pow(pts[i].Y - pts[i - 1].Y, 2));
				if (d >= dLeft && d > 0)
					return new PointF((float)(pts[i - 1].X + (pts[i].X - pts[i - 1].X) * dLeft / d), (float)(pts[i - 1].Y + (pts[i].Y - pts[i - 1].Y) * dLeft / d));
				dLeft -= d;
			}
			return pts[0];
		}
	}

	public class TSBEdge : TSEdge { }
	public class TSDEdge : TSBEdge { }

	public abstract class TSLabel : TSGraphObject
	{
		public TSLabelView view { get; } = new TSLabelView();
	}

	/// <summary>A label on an edge, placed at the edge's middle plus its offset.</summary>
	public class TSEdgeLabel : TSLabel
	{
		internal TSEdge m_pEdge;
		private int m_iOffsetX, m_iOffsetY;

		public TSEdge ownerEdge { get { return m_pEdge; } }
		public TSLabelOrientation orientation { get; set; }
		public int x { get { return (int)Math.Round(m_pEdge.middle().X) + m_iOffsetX; } }
		public int y { get { return (int)Math.Round(m_pEdge.middle().Y) + m_iOffsetY; } }

		public override bool isEdgeLabel() { return true; }

		public void setOffset(int x, int y, bool bRedraw)
		{
			m_iOffsetX = x;
			m_iOffsetY = y;
		}

		/// <summary>The label's box in graph coordinates: left, bottom, width, height.</summary>
		internal RectangleF bounds()
		{
			Size s = measure(name);
			return new RectangleF(x - s.Width / 2f, y - s.Height / 2f, s.Width, s.Height);
		}
	}

	public class TSDEdgeLabel : TSEdgeLabel { }
	public class TSGraphLabel : TSLabel { }

	public class TSNodeView
	{
		public bool disableInPlaceEditing { get; set; }
		internal TSNodeView copy() { return (TSNodeView)MemberwiseClone(); }
	}

	/// <summary>Colours are Win32 BGR ints.</summary>
	public class TSEdgeView
	{
		public bool disableDragEdge { get; set; }
		public int color { get; set; }
		public int arrowHeadColor { get; set; }
		internal TSEdgeView copy() { return (TSEdgeView)MemberwiseClone(); }
	}

	public class TSLabelView
	{
		public int nameColor { get; set; }
		public bool disableInPlaceEditing { get; set; }
	}

	/// <summary>The graph shown by the control: its nodes and edges, selection and bounds.</summary>
	public class TSDGraph
	{
		internal readonly List<TSNode> m_pNodes = new List<TSNode>();
		internal readonly List<TSEdge> m_pEdges = new List<TSEdge>();
		internal readonly TSEditorFactory m_pFactory;
		internal bool m_bPlaced;
		private int m_iLastID;

		internal TSDGraph(TSEditorFactory pFactory) { m_pFactory = pFactory; }

		internal int nextID() { return ++m_iLastID; }

		public TSDList nodeList { get { return new TSDList(m_pNodes); } }
		public TSDList edgeList { get { return new TSDList(m_pEdges); } }

		public TSDList selectedNodeList() { return new TSDList(m_pNodes.FindAll(n => n.selected)); }
		/// <summary>With bAll, also the edges whose label is selected.</summary>
		public TSDList selectedEdgeList(bool bAll) { return new TSDList(m_pEdges.FindAll(e => e.selected || bAll && e.m_pLabels.Exists(l => l.selected))); }
		public TSDList selectedEdgeLabelList(bool bAll) { return new TSDList(labels().FindAll(l => l.selected)); }

		internal List<TSEdgeLabel> labels()
		{
			List<TSEdgeLabel> pLabels = new List<TSEdgeLabel>();
			foreach (TSEdge e in m_pEdges)
				pLabels.AddRange(e.m_pLabels);
			return pLabels;
		}

		internal List<TSGraphObject> selection()
		{
			List<TSGraphObject> pSel = new List<TSGraphObject>();
			pSel.AddRange(m_pNodes.FindAll(n => n.selected));
			pSel.AddRange(m_pEdges.FindAll(e => e.selected));
			pSel.AddRange(labels().FindAll(l => l.selected));
			return pSel;
		}

		/// <summary>Deselects everything but pKeep (which may be null).</summary>
		public void deselectAll(TSGraphObject pKeep)
		{
			foreach (TSGraphObject o in selection())
				o.selected = o == pKeep;
		}

		internal TSDNode addNode(int x, int y)
		{
			TSDNode pNode = new TSDNode { x = x, y = y, width = 80, height = 40 };
			pNode.m_pGraph = this;
			pNode.ID = nextID();
			pNode.view = m_pFactory.defaultNodeView.copy();
			m_pNodes.Add(pNode);
			return pNode;
		}

		internal TSDEdge addEdge(TSNode pSource, TSNode pTarget)
		{
			if (pSource.m_pGraph != this || pTarget.m_pGraph != this)
				throw new ArgumentException("Both ends of an edge must be nodes of the graph.");
			TSDEdge pEdge = new TSDEdge { m_pSource = pSource, m_pTarget = pTarget };
			pEdge.m_pGraph = this;
			pEdge.ID = nextID();
			pEdge.view = m_pFactory.defaultEdgeView.copy();
			m_pEdges.Add(pEdge);
			return pEdge;
		}

		/// <summary>Removes the node and every edge that touches it.</summary>
		public bool removeNode(TSNode pNode)
		{
			if (pNode == null || !m_pNodes.Remove(pNode))
				return false;
			pNode.selected = false;
			m_bPlaced &= m_pNodes.Count > 0;
			foreach (TSEdge e in m_pEdges.FindAll(e => e.m_pSource == pNode || e.m_pTarget == pNode))
				removeEdge(e);
			return true;
		}

		/// <summary>Removes the edge; false when it is not an edge of this graph. An edge already gone with its node counts as removed.</summary>
		public bool removeEdge(TSEdge pEdge)
		{
			if (pEdge == null || pEdge.m_pGraph != this)
				return false;
			m_pEdges.Remove(pEdge);
			pEdge.selected = false;
			foreach (TSEdgeLabel l in pEdge.m_pLabels)
				l.selected = false;
			return true;
		}

		public TSRect getBoundingRect(bool bWithLabels)
		{
			TSRect r = new TSRect { left = int.MaxValue, bottom = int.MaxValue, right = int.MinValue, top = int.MinValue };
			Action<double, double> add = (x, y) =>
			{
				r.left = Math.Min(r.left, (int)Math.Floor(x)); r.right = Math.Max(r.right, (int)Math.Ceiling(x));
				r.bottom = Math.Min(r.bottom, (int)Math.Floor(y)); r.top = Math.Max(r.top, (int)Math.Ceiling(y));
			};
			foreach (TSNode n in m_pNodes)
			{
				add(n.x - n.width / 2.0, n.y - n.height / 2.0);
				add(n.x + n.width / 2.0, n.y + n.height / 2.0);
			}
			foreach (TSEdge e in m_pEdges)
				foreach (TSPNode p in e.m_pBends)
					add(p.x, p.y);
			if (bWithLabels)
				foreach (TSEdgeLabel l in labels())
				{
					RectangleF b = l.bounds();
					add(b.Left, b.Top);
					add(b.Right, b.Bottom);
				}
			if (r.left > r.right)
				r.left = r.right = r.top = r.bottom = 0;
			return r;
		}
	}

	/// <summary>Makes views and commands by name; new nodes and edges take copies of the default views.</summary>
	public class TSEditorFactory
	{
		public TSNodeView defaultNodeView { get; set; } = new TSEShapeView();
		public TSEdgeView defaultEdgeView { get; set; } = new TSECurvedEdgeView();

		private static string shortName(string sName)
		{
			return sName.Substring(sName.LastIndexOf('#') + 1);
		}

		public TSNodeView newNodeView(string sName)
		{
			if (shortName(sName) == "TSEShapeView")
				return new TSEShapeView();
			throw new ArgumentException("Unknown node view " + sName);
		}

		public TSEdgeView newEdgeView(string sName)
		{
			switch (shortName(sName))
			{
				case "TSECurvedEdgeView": return new TSECurvedEdgeView();
				case "TSEPropertyEdgeView": return new TSEPropertyEdgeView();
			}
			throw new ArgumentException("Unknown edge view " + sName);
		}

		public TSCommand newCommand(string sName)
		{
			switch (shortName(sName))
			{
				case "TSAddNodeCmd": return new TSAddNodeCmd();
				case "TSAddEdgeCmd": return new TSAddEdgeCmd();
			}
			throw new ArgumentException("Unknown command " + sName);
		}
	}

	public abstract class TSCommand
	{
		internal abstract TSGraphObject execute();
	}

	public class TSAddNodeCmd : TSCommand
	{
		private TSDGraph m_pGraph;
		private int m_iX, m_iY;
		internal string m_sName, m_sToolTip;

		public TSNode createdNode { get; private set; }

		public void init(TSDGraph pGraph, int x, int y, bool bRedraw)
		{
			m_pGraph = pGraph;
			m_iX = x;
			m_iY = y;
		}

		internal override TSGraphObject execute()
		{
			createdNode = m_pGraph.addNode(m_iX, m_iY);
			createdNode.name = m_sName;
			createdNode.toolTipText = m_sToolTip;
			return createdNode;
		}
	}

	public class TSAddEdgeCmd : TSCommand
	{
		private TSNode m_pSource, m_pTarget;

		public TSEdge createdEdge { get; private set; }

		public void init(TSNode pSource, TSNode pTarget, TSConnector pFromConnector, TSConnector pToConnector, bool bRedraw)
		{
			m_pSource = pSource;
			m_pTarget = pTarget;
		}

		internal override TSGraphObject execute()
		{
			return createdEdge = m_pSource.m_pGraph.addEdge(m_pSource, m_pTarget);
		}
	}

	/// <summary>Runs commands (raising postAddObject for what they add) and selects objects.</summary>
	public class TSGraphManager
	{
		private readonly AxTSUnicodeGraphEditorControl m_pControl;

		internal TSGraphManager(AxTSUnicodeGraphEditorControl pControl) { m_pControl = pControl; }

		public void execute(TSCommand pCommand)
		{
			TSGraphObject pAdded = pCommand.execute();
			m_pControl.Invalidate();
			m_pControl.firePostAdd(pAdded);
		}

		public void selectObject(TSGraphObject pObject, bool bSelect)
		{
			pObject.selected = bSelect;
			m_pControl.Invalidate();
		}
	}
}

namespace ESRI.ArcGIS.JTX.TomSawyer.ExtFactoryEx
{
	public enum TSENodeShape { RECTANGLE, CAP, DIAMOND, DOCUMENT, DATABASE, TSEShapeText }

	/// <summary>A node drawn as a shape; colours are Win32 BGR ints.</summary>
	public class TSEShapeView : TSNodeView
	{
		public TSENodeShape shape { get; set; }
		public int backgroundColor { get; set; } = 0xFFFFFF;
		public int borderColor { get; set; }
		public int borderWidth { get; set; } = 1;
		public int nameColor { get; set; }
		public TSNameFitMode fitToNameMode { get; set; }
		public bool resizable { get; set; } = true;
	}

	/// <summary>An edge drawn as a smooth curve through its bends.</summary>
	public class TSECurvedEdgeView : TSEdgeView { }

	/// <summary>An edge drawn as straight segments through its bends.</summary>
	public class TSEPropertyEdgeView : TSEdgeView { }
}
