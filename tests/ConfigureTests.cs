/*
 * Exercises the Configure-mode editing jobs of the workflow panel on the sample configuring job or
 * job type, and supplies helpers the other test classes reuse. Gestures run through Do, which
 * resets the view before handing the gesture a function that maps graph coordinates to panel
 * points, so tests can name positions from s_pAt directly. After each gesture a test checks the
 * drawn graph, then the workflow model, and, after SaveWorkflowCommand, the stored layout XML.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.TomSawyer;
using ESRI.ArcGIS.JTX.TomSawyer.ExtFactoryEx;
using ESRI.ArcGIS.JTX.Utilities;
using Xunit;
using static ESRI.ArcGIS.JTXUI.Tests.Harness;

namespace ESRI.ArcGIS.JTXUI.Tests
{
	/// <summary>The Configure jobs: add steps, paths and text, reconnect, delete, clear, step and path properties.</summary>
	public class ConfigureTests
	{
		// Sample steps: 1 Start (200,420), 2 Edit data (200,330), 3 Check data (200,240), 4 Fix data (80,140), 5 Publish (320,140), 6 End (200,40).
		internal static readonly int[][] s_pAt = { null, new[] { 200, 420 }, new[] { 200, 330 }, new[] { 200, 240 }, new[] { 80, 140 }, new[] { 320, 140 }, new[] { 200, 40 } };

		internal static T C<T>(Control f, string sName) where T : Control
		{
			// Searches all nested controls. With no match the [0] index throws, and with duplicate
			// names the first one found is used.
			return (T)f.Controls.Find(sName, true)[0];
		}

		/// <summary>A graph point a fraction t along the line between two steps' centres.</summary>
		internal static Point Along(int iFrom, int iTo, double t)
		{
			// Both axes interpolate and truncate to int. For example, Along(5, 6, 0.3) runs from
			// (320, 140) to (200, 40) and gives (284, 110).
			return new Point((int)(s_pAt[iFrom][0] + (s_pAt[iTo][0] - s_pAt[iFrom][0]) * t), (int)(s_pAt[iFrom][1] + (s_pAt[iTo][1] - s_pAt[iFrom][1]) * t));
		}

		/// <summary>Runs a gesture at graph points, on the view centred on (0, 0) at zoom 1, answering dialogs.</summary>
		internal static void Do(Harness h, Action<Func<int, int, Point>> pGesture, params Action<Form>[] answers)
		{
			Ui.Run(() =>
			{
				// The view is set before the gesture so the points At returns match the positions
				// in s_pAt.
				Gestures.View(h, 0, 0);
				pGesture((x, y) => Gestures.At(h, x, y));
			}, answers);
		}

		internal static void Raise(Control c, string sMethod, EventArgs e)
		{
			// Calls a protected Control handler such as OnMouseDown, chosen by name and by the
			// runtime type of e, as if the event had come from Windows.
			typeof(Control).GetMethod(sMethod, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
		}

		internal static TSEdge Edge(Harness h, int iFrom, int iTo)
		{
			// SingleOrDefault gives null when the two steps are not joined, and throws if two
			// edges join them in that direction.
			return Ui.Get(() => h.Graph.selectedGraph.edgeList.Cast<TSEdge>().SingleOrDefault(e =>
				((IJTXStep)e.sourceNode.userObject).StepID == iFrom && ((IJTXStep)e.targetNode.userObject).StepID == iTo));
		}

		/// <summary>Drags the procedural step type "Publish" from the tree onto the diagram at graph (460, 300).</summary>
		internal static void DragPublish(Harness h)
		{
			Do(h, At =>
			{
				TreeView t = Gestures.Find<TreeView>(h.Panel);
				TreeNode n = t.Nodes[0].Nodes.Cast<TreeNode>().Single(x => x.Text == "Publish");
				// The root is expanded before its child's Bounds are read, so the mouse-down lands
				// on a shown node.
				t.Nodes[0].Expand();
				Raise(t, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, n.Bounds.X + 5, n.Bounds.Y + 5, 0));
				// DragEventArgs takes screen coordinates, so the graph point is converted from
				// panel to screen. The dragged data is only the node text.
				Point p = h.Graph.PointToScreen(At(460, 300));
				Raise(h.Graph, "OnDragDrop", new DragEventArgs(new DataObject(n.Text), 1, p.X, p.Y, DragDropEffects.Copy, DragDropEffects.Copy));
			});
		}

		[Fact]
		public void AddStep_DragAStepTypeFromTheTreeOntoTheDiagram()
		{
			using (Harness h = new Harness("Configuring job"))
			{
				DragPublish(h);
				TSNode pNew = Nodes(h).Last();
				// A dropped step gets a 100 by 50 node at the drop point, unlike the 110 by 50
				// laid-out sample steps.
				Assert.Equal(new object[] { "Publish", TSENodeShape.DATABASE, 460, 300, 100, 50 }, new object[] { pNew.name, ((TSEShapeView)pNew.view).shape, pNew.x, pNew.y, pNew.width, pNew.height });
				// The new step takes ID 7, after the six sample steps, and shares Publish's step
				// type.
				IJTXStep pStep = h.ConfiguringJob.GetStep(7);
				Assert.Same(pStep, pNew.userObject);
				Assert.Equal(h.ConfiguringJob.GetStep(5).StepTypeID, pStep.StepTypeID);
				Assert.Equal(7, h.ConfiguringJob.GetAllSteps().Length);
			}
		}

		[Fact]
		public void DrawPath_WithThePathToolBetweenTwoSteps()
		{
			using (Harness h = new Harness("Configuring job"))
			{
				h.Click("PathTool");
				// Drags from the centre of Fix data to the centre of Publish.
				Do(h, At => Gestures.Drag(h, At(80, 140), At(320, 140)));
				Assert.NotNull(Edge(h, 4, 5));
				Assert.Equal(new[] { 52204 }, h.ConfiguringJob.GetReturnCodes(4).Distinct().ToArray());
				// The new path to 5 is listed after the existing path to 6.
				Assert.Equal(new[] { 6, 5 }, h.ConfiguringJob.GetAllNextSteps(4));
				h.Click("SaveWorkflowCommand");
				Assert.Contains("<Path SrcId=\"4\" DesId=\"5\"", Layout(h));
			}
		}

		[Fact]
		public void AddTextAnnotation_WithTheTextTool()
		{
			using (Harness h = new Harness("Configuring job"))
			{
				h.Click("TextTool");
				Do(h, At => Gestures.Click(h, At(420, 250)));
				// A text node has no userObject, which is how the other tests tell annotations
				// from steps.
				TSNode pText = Node(h, "New Label");
				Assert.Equal(new object[] { TSENodeShape.TSEShapeText, 420, 250, null }, new object[] { ((TSEShapeView)pText.view).shape, pText.x, pText.y, pText.userObject });
				Assert.Equal(6, h.ConfiguringJob.GetAllSteps().Length);
				h.Click("SaveWorkflowCommand");
				Assert.Matches("<Annotation [^>]*Label=\"New Label\"[^>]*><Coordinates X=\"420\" Y=\"250\" />", Layout(h));
			}
		}

		[Fact]
		public void ReconnectPath_DragItsEndOntoAnotherStep()
		{
			using (Harness h = new Harness("Configuring job"))
			{
				Point p = Along(4, 6, 0.3);
				// Fix data -> End is drawn from (110, 115) to (170, 65), End's outline.
				Do(h, At => { Gestures.Click(h, At(p.X, p.Y)); Gestures.Drag(h, At(170, 65), At(320, 140)); });
				// The edge and the model path to End are gone, and the path now ends at Publish
				// carrying return code 52204.
				Assert.Null(Edge(h, 4, 6));
				Assert.NotNull(Edge(h, 4, 5));
				Assert.Null(h.ConfiguringJob.GetPath(4, 6));
				Assert.Equal(52204, h.ConfiguringJob.GetPath(4, 5).ReturnCode);
				h.Click("SaveWorkflowCommand");
				Assert.Contains("<Path SrcId=\"4\" DesId=\"5\"", Layout(h));
				Assert.DoesNotContain("<Path SrcId=\"4\" DesId=\"6\"", Layout(h));
			}
		}

		[Fact]
		public void DeleteSelected_CommandContextMenuAndDeleteKey_AfterConfirmation()
		{
			using (Harness h = new Harness("Configuring job"))
			{
				Do(h, At => Gestures.Click(h, At(80, 140)));
				// Answering No keeps the step, and the prompt must mention Delete.
				h.Click("DeleteCommand", Ui.Press(DialogResult.No));
				Assert.Contains("Delete", Ui.Shown.Single());
				Assert.NotNull(h.ConfiguringJob.GetStep(4));

				// The Delete key asks again; Yes removes the node, the step and its incoming path
				// from Check data.
				Ui.Run(() => Gestures.Key(h, Keys.Delete), Ui.Press(DialogResult.Yes));
				Assert.DoesNotContain(Nodes(h), n => n.name == "Fix data");
				Assert.Null(h.ConfiguringJob.GetStep(4));
				Assert.Null(h.ConfiguringJob.GetPath(3, 4));

				Point p = Along(5, 6, 0.3);
				// (284, 110) lies on Publish -> End, so the context menu opens on that path.
				Do(h, At => Gestures.Mouse(h, "OnMouseDown", At(p.X, p.Y), MouseButtons.Right));
				MenuItem pDelete = Gestures.Field<MenuItem>(h.Panel, "menuDelete");
				Ui.Run(() => pDelete.PerformClick(), Ui.Press(DialogResult.Yes));
				Assert.Null(Edge(h, 5, 6));
				Assert.Null(h.ConfiguringJob.GetPath(5, 6));
				// Step IDs are not renumbered after a delete; 4 is simply missing.
				Assert.Equal(new[] { 1, 2, 3, 5, 6 }, h.ConfiguringJob.GetAllSteps());
			}
		}

		[Fact]
		public void ClearWorkflow_AfterConfirmation()
		{
			using (Harness h = new Harness("Configuring job"))
			{
				h.Click("ClearWorkflowCommand", Ui.Press(DialogResult.No));
				// The prompt was declined, so all seven nodes remain, one more than the six steps.
				Assert.Equal(7, Nodes(h).Count);
				h.Click("ClearWorkflowCommand", Ui.Press(DialogResult.Yes));
				// Clearing empties the nodes, the edges and the job's steps, and the saved layout
				// then has no Step element.
				Assert.Empty(Nodes(h));
				Assert.Equal(0, Ui.Get(() => h.Graph.selectedGraph.edgeList.length));
				Assert.Empty(h.ConfiguringJob.GetAllSteps());
				h.Click("SaveWorkflowCommand");
				Assert.DoesNotContain("<Step", Layout(h));
			}
		}

		[Fact]
		public void StepProperties_NameSkipSelfCheckAssignmentAndDetails()
		{
			using (Harness h = new Harness("Configuring job"))
			{
				IJTXStatus pReview = h.Db.Config.GetStatus("Review");
				Action<Form> pDetails = f =>
				{
					ComboBox s = C<ComboBox>(f, "comboBox_workflowStatus"), n = C<ComboBox>(f, "cboNotificationTypes");
					s.SelectedItem = s.Items.Cast<object>().Single(i => i.ToString() == "Review");
					n.SelectedItem = n.Items.Cast<object>().Single(i => i.ToString() != "");
					// Typed as text, the percentage is stored as the double 25.0.
					C<TextBox>(f, "textBox_percentComplete").Text = "25";
					C<CheckBox>(f, "checkBox_autoRun").Checked = C<CheckBox>(f, "checkBox_startsConcurrency").Checked = true;
					((Button)f.AcceptButton).PerformClick();
				};
				Action<Form> pStep = f =>
				{
					C<TextBox>(f, "textbox_name").Text = "Edit parcels";
					C<CheckBox>(f, "checkBox_canSkip").Checked = C<CheckBox>(f, "checkBox_selfCheck").Checked = true;
					Gestures.Assign(f, "Ann Editor");
					// The details dialog opens from the dialog's own message loop, where its answer can reach it.
					f.BeginInvoke((MethodInvoker)(() => { C<Button>(f, "button_details").PerformClick(); ((Button)f.AcceptButton).PerformClick(); }));
				};
				// The answers are used in order: pStep for the step dialog, then pDetails for the
				// details dialog it opens.
				Do(h, At => Gestures.DoubleClick(h, At(200, 330)), pStep, pDetails);
				Assert.Equal("Edit parcels", Node(h, 2).name);
				IJTXStep4 s4 = (IJTXStep4)h.ConfiguringJob.GetStep(2);
				Assert.Equal(new object[] { "Edit parcels", true, true, jtxAssignmentType.jtxATUserName, "ann", pReview.ID, 25.0, true, true },
					new object[] { ((IJTXStep3)s4).StepName, s4.CanSkip, s4.SelfCheck, s4.AssignedType, s4.AssignedTo, s4.StatusID, s4.DefaultPercComplete, s4.AutoRun, s4.CanSpawnConcurrency });
				// The chosen notification, the first non-empty entry, is stored as the GUID of the
				// step-assigned notification type.
				Assert.Equal(h.Db.Config.GetNotificationType(Constants.NOTIF_STEP_ASSIGNED).GUID, s4.NotificationType);
				Assert.Contains(h.Db.History, e => e.Message == "Assigned Edit parcels (2) to ann");

				// The context menu and the identify tool open the same dialog on the clicked step.
				Do(h, At => Gestures.Mouse(h, "OnMouseDown", At(80, 140), MouseButtons.Right));
				MenuItem pProps = Gestures.Field<MenuItem>(h.Panel, "menuProperties");
				Ui.Run(() => pProps.PerformClick(), Ui.Press(DialogResult.Cancel));
				// The dialog opened from the context menu is for Fix data, the right-clicked step;
				// the identify tool then opens it for Publish.
				Assert.Contains("Fix data", Ui.Shown.Single());
				h.Click("IdentifyTool");
				Do(h, At => Gestures.Click(h, At(320, 140)), Ui.Press(DialogResult.Cancel));
				Assert.Contains("Publish", Ui.Shown.Single());
			}
		}

		[Fact]
		public void PathProperties_NameCodesAssignmentAndStatus()
		{
			using (Harness h = new Harness("Data edit"))
			{
				IJTXStatus pReview = h.Db.Config.GetStatus("Review");
				// Along(3, 4, 0.3) is (164, 210), on Check data -> Fix data.
				Point p = Along(3, 4, 0.3);
				Do(h, At => Gestures.DoubleClick(h, At(p.X, p.Y)), f =>
				{
					C<TextBox>(f, "txtPathName").Text = "Rejected";
					C<NumericUpDown>(f, "numReturnCode").Value = 2;
					C<Button>(f, "AddAddRetCode").PerformClick();
					ComboBox s = C<ComboBox>(f, "comboBox_workflowStatus");
					s.SelectedItem = s.Items.Cast<object>().Single(i => i.ToString() == "Review");
					Gestures.Assign(f, "Reviewers");
					((Button)f.AcceptButton).PerformClick();
				});
				// The host is enabled again once the dialog closes.
				Assert.True(Ui.Get(() => h.Host.Enabled));
				Assert.Equal("Rejected", Ui.Get(() => Edge(h, 3, 4).labelList.Cast<TSEdgeLabel>().Single().name));
				Assert.Equal(new[] { 4 }, h.JobType.GetNextSteps(3, 2));
				// Code 1 stays on the path beside the added 2, as the saved Path_Object with
				// RetVal0 1 and RetVal1 2 also shows.
				Assert.Equal(new[] { 4 }, h.JobType.GetNextSteps(3, 1));
				Assert.Equal("Rejected", h.JobType.GetReturnCodeDescription(3, 4, 2));
				IJTXPath2 pPath = (IJTXPath2)h.JobType.GetPath(3, 4);
				Assert.Equal(new object[] { jtxAssignmentType.jtxATGroupName, "Reviewers", pReview.ID }, new object[] { pPath.AssignedType, pPath.AssignedTo, pPath.StatusID });
				h.Click("SaveWorkflowCommand");
				// A job type's layout is read from the job type blob table under the job type's
				// ID.
				Assert.Contains("<Path_Object Default=\"False\" NumRetVals=\"2\" RetVal0=\"1\" RetVal1=\"2\" />", h.Db.ReadLayout(Constants.JTX_TABLE_JOB_TYPE_BLOB, h.JobType.ID));
			}
		}
	}
}
