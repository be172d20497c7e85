/*
 * Drives the step-type library tree with the same mouse events a user makes. A right-click raises
 * the step-type context menu, and a menu item or a double-click opens the step-type dialog, which
 * a scripted answer fills in and confirms. Each test then checks that the tree node's text and the
 * step type stored in the configuration agree. The second test relies on the order of its
 * right-clicks, since the add dialog takes its folder from the last one.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ESRI.ArcGIS.JTX;
using Xunit;

namespace ESRI.ArcGIS.JTXUI.Tests
{
	/// <summary>Adding and editing step types from the step-type library tree.</summary>
	public class StepTypeTests
	{
		/// <summary>
		/// Reflection flags for reaching protected members such as OnMouseClick and the menu's Hide
		/// method.
		/// </summary>
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		/// <summary>Right-clicks a tree node; the step-type menu that pops up (modal) is closed again once shown.</summary>
		static void RightClick(Harness h, TreeNode n)
		{
			// Aims 5 pixels inside the node's top-left corner so the hit test lands on the node
			// itself.
			RightClick(h, n.TreeView, n.Bounds.X + 5, n.Bounds.Y + 5);
		}

		static void RightClick(Harness h, TreeView pTree, int x, int y)
		{
			Ui.Run(() =>
			{
				ContextMenu m = Gestures.Field<ContextMenu>(h.Panel, "contextMenuStepType");
				// The context menu blocks until it closes, so a 200 ms timer is started before the
				// click and hides it; the timer disposes itself on its first tick, so it fires
				// only once.
				Timer t = new Timer { Interval = 200 };
				t.Tick += (s, e) => { t.Dispose(); typeof(ContextMenu).GetMethod("Hide", Any).Invoke(m, null); };
				t.Start();
				typeof(Control).GetMethod("OnMouseClick", Any).Invoke(pTree, new object[] { new MouseEventArgs(MouseButtons.Right, 1, x, y, 0) });
			});
		}

		/// <summary>Answers the step-type dialog: types the name, then OK.</summary>
		static Action<Form> Name(string sName)
		{
			return f =>
			{
				// Takes the form's first text box as the name field.
				f.Controls.OfType<TextBox>().First().Text = sName;
				((Button)f.AcceptButton).PerformClick();
			};
		}

		[Fact]
		public void StepTypes_AddFromTheTreeMenu_EditFromTheMenuAndByDoubleClick()
		{
			using (Harness h = new Harness("Data edit"))
			{
				TreeView t = Gestures.Field<TreeView>(h.Panel, "treeViewStepTypes");
				TreeNode pQuestions = Ui.Get(() => t.Nodes[3]);
				RightClick(h, pQuestions);
				Ui.Run(() => Gestures.Field<MenuItem>(h.Panel, "menuAddStepType").PerformClick(), Name("Review done?"));
				// The new type is expected as the folder's second child, after the one question
				// type the folder already holds.
				TreeNode pNew = Ui.Get(() => { pQuestions.Expand(); return pQuestions.Nodes[1]; });
				IJTXStepType pType = h.Db.Config.GetStepTypeByID((int)pNew.Tag);
				Assert.Equal(new object[] { "Review done?", "Review done?", jtxExecutionType.jtxExecutionTypeQuestion }, new object[] { pNew.Text, pType.Name, pType.ExecutionType });

				RightClick(h, pNew);
				Ui.Run(() => Gestures.Field<MenuItem>(h.Panel, "menuEditStepType").PerformClick(), Name("Review finished?"));
				Assert.Equal(new[] { "Review finished?", "Review finished?" }, new[] { pNew.Text, pType.Name });

				Ui.Run(() => typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", Any).Invoke(t, new object[] { new TreeNodeMouseClickEventArgs(pNew, MouseButtons.Left, 2, pNew.Bounds.X + 5, pNew.Bounds.Y + 5) }), Name("Approved?"));
				Assert.Equal(new[] { "Approved?", "Approved?" }, new[] { pNew.Text, pType.Name });
				// Exactly one captured window is expected across the three gestures, and it must
				// carry the edit dialog's title.
				Assert.Contains("Edit Step Type", Ui.Shown.Single());
			}
		}

		/// <summary>Add takes the folder of the last right-click only, not of an earlier one.</summary>
		[Fact]
		public void StepTypes_AddTakesTheFolderOfTheLastRightClick()
		{
			using (Harness h = new Harness("Data edit"))
			{
				TreeView t = Gestures.Field<TreeView>(h.Panel, "treeViewStepTypes");
				TreeNode pApproved = Ui.Get(() => { t.Nodes[3].Expand(); return t.Nodes[3].Nodes[0]; });
				string sType = null;
				// Reads the execution type the add dialog proposes, then cancels so nothing is
				// added.
				Action<Form> pRead = f => { sType = f.Controls.OfType<ComboBox>().First().Text; f.DialogResult = DialogResult.Cancel; };

				// Right-clicks the first folder beforehand, so a Question result proves the later
				// right-click replaced that folder.
				RightClick(h, Ui.Get(() => t.Nodes[0]));
				RightClick(h, pApproved);
				Ui.Run(() => Gestures.Field<MenuItem>(h.Panel, "menuAddStepType").PerformClick(), pRead);
				Assert.Equal("Data approved? Question", pApproved.Text + " " + sType);

				// A point 5 pixels above the tree's bottom edge hits no node, and the add dialog
				// then proposes Procedural.
				RightClick(h, t, 5, Ui.Get(() => t.ClientSize.Height) - 5);
				Ui.Run(() => Gestures.Field<MenuItem>(h.Panel, "menuAddStepType").PerformClick(), pRead);
				Assert.Equal("Procedural", sType);
			}
		}
	}
}
