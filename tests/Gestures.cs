using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ESRI.ArcGIS.JTXUI.Forms;

namespace ESRI.ArcGIS.JTXUI.Tests
{
	/// <summary>Mouse and key input on the diagram, in client pixels, and on dialogs; call them inside Ui.Run.</summary>
	internal static class Gestures
	{
		/// <summary>Centres the view on graph (x, y) at zoom 1, so At maps graph points exactly.</summary>
		internal static void View(Harness h, int x, int y)
		{
			h.Graph.centerPageAt(x, y);
			h.Graph.zoom(1);
		}

		/// <summary>The client pixel of a graph point (graph y points up).</summary>
		internal static Point At(Harness h, int x, int y)
		{
			Size s = h.Graph.ClientSize;
			Point c = h.Graph.ClientToGraph(new Point(s.Width / 2, s.Height / 2));
			double z = h.Graph.zoomLevel();
			return new Point((int)(s.Width / 2 + (x - c.X) * z), (int)(s.Height / 2 - (y - c.Y) * z));
		}

		internal static void Mouse(Harness h, string sEvent, Point p, MouseButtons eButton = MouseButtons.Left, int iClicks = 1)
		{
			typeof(Control).GetMethod(sEvent, BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(h.Graph, new object[] { new MouseEventArgs(eButton, iClicks, p.X, p.Y, 0) });
		}

		internal static void Click(Harness h, Point p)
		{
			Mouse(h, "OnMouseDown", p);
			Mouse(h, "OnMouseUp", p);
		}

		/// <summary>A click, then the second press that makes it a double-click.</summary>
		internal static void DoubleClick(Harness h, Point p)
		{
			Click(h, p);
			Mouse(h, "OnMouseDown", p, MouseButtons.Left, 2);
			Mouse(h, "OnMouseDoubleClick", p, MouseButtons.Left, 2);
			Mouse(h, "OnMouseUp", p, MouseButtons.Left, 2);
		}

		internal static void Drag(Harness h, Point a, Point b)
		{
			Mouse(h, "OnMouseDown", a);
			Mouse(h, "OnMouseMove", new Point((a.X + b.X) / 2, (a.Y + b.Y) / 2));
			Mouse(h, "OnMouseMove", b);
			Mouse(h, "OnMouseUp", b);
		}

		internal static void Key(Harness h, Keys eKey)
		{
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(h.Graph, new object[] { new KeyEventArgs(eKey) });
		}

		internal static T Field<T>(object o, string sName)
		{
			return (T)o.GetType().GetField(sName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		/// <summary>The first control of type T inside c, at any depth.</summary>
		internal static T Find<T>(Control c) where T : Control
		{
			foreach (Control child in c.Controls)
			{
				T t = child as T ?? Find<T>(child);
				if (t != null)
					return t;
			}
			return null;
		}

		/// <summary>Picks an assignee (by its shown name) in a dialog's assignment tree.</summary>
		internal static void Assign(Form f, string sShown)
		{
			JobAssignmentTreeDropDown d = Find<JobAssignmentTreeDropDown>(f);
			TreeNode n = Field<TreeView>(d, "m_treeAssignees").Nodes.Cast<TreeNode>().SelectMany(x => x.Nodes.Cast<TreeNode>()).Single(x => x.Text == sShown);
			d.GetType().GetMethod("Choose", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(d, new object[] { n });
		}
	}
}
