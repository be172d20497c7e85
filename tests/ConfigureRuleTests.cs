/*
 * Checks edge rules of Configure mode. Each test builds a Harness on a named sample (the Data edit
 * job type, a configuring job or a committed job) and drives the live panel with gestures given in
 * graph coordinates through ConfigureTests.Do. It then compares the diagram with the stored
 * workflow model. Step IDs follow ConfigureTests.s_pAt, so 3 is Check data, 4 Fix data, 5 Publish
 * and 6 End.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.TomSawyer;
using Xunit;

namespace ESRI.ArcGIS.JTXUI.Tests
{
	/// <summary>The rules the Configure jobs rest on: path-properties change detection, the context menu on a path label, declined saves, the editing guards, paths to text labels.</summary>
	public class ConfigureRuleTests
	{
		/// <summary>The stored rows of Check data -> Publish: codes with names, then the assignee and status.</summary>
		static string Rows(Harness h)
		{
			// Lists only the return codes of step 3 whose next steps include 5, each with its
			// description on the 3 -> 5 path. With codes 0 and 7 both leading to Publish, this
			// gives "0 Passed,7 Passed /  / ".
			IJTXPath2 p = (IJTXPath2)h.JobType.GetPath(3, 5);
			IJTXStatus s = h.Db.Config.GetStatusByID(p.StatusID);
			return string.Join(",", h.JobType.GetReturnCodes(3).Where(c => h.JobType.GetNextSteps(3, c).Contains(5)).Select(c => c + " " + h.JobType.GetReturnCodeDescription(3, 5, c)))
				+ " / " + p.AssignedTo + " / " + (s != null ? s.Name : "");
		}

		/// <summary>
		/// "same code" re-adds code 0, which the path already stores, so nothing changes. The other
		/// cases rename the path, add code 7, or clear Default, after which the only stored code is
		/// 52204.
		/// </summary>
		[Theory]
		[InlineData("same code", "0 Passed /  / ")]
		[InlineData("name", "0 Approved /  / ")]
		[InlineData("codes", "0 Passed,7 Passed /  / ")]
		[InlineData("default", "52204 Passed /  / ")]
		public void PathProperties_OnlyAChangedDialogReaddsThePathRows(string sChange, string sStored)
		{
			using (Harness h = new Harness("Data edit"))
			{
				IJTXPath pBefore = h.JobType.GetPath(3, 5);
				// Along(3, 5, 0.3) is (236, 210), 30% of the way from Check data at (200, 240) to
				// Publish at (320, 140).
				Point p = ConfigureTests.Along(3, 5, 0.3);
				ConfigureTests.Do(h, At => Gestures.DoubleClick(h, At(p.X, p.Y)), f =>
				{
					if (sChange == "name")
						ConfigureTests.C<TextBox>(f, "txtPathName").Text = "Approved";
					else if (sChange == "default")
						ConfigureTests.C<CheckBox>(f, "chkDefault").Checked = false;
					else
					{
						ConfigureTests.C<NumericUpDown>(f, "numReturnCode").Value = sChange == "codes" ? 7 : 0;
						ConfigureTests.C<Button>(f, "AddAddRetCode").PerformClick();
					}
					((Button)f.AcceptButton).PerformClick();
				});
				// A changed dialog puts a new path object in the job type, so the path read before
				// differs by reference. The unchanged case must leave the same object in place.
				Assert.Equal(sChange != "same code", !ReferenceEquals(pBefore, h.JobType.GetPath(3, 5)));
				Assert.Equal(sStored, Rows(h));
			}
		}

		[Fact]
		public void ContextMenu_OnAPathsLabelActsOnThatPath()
		{
			using (Harness h = new Harness("Data edit"))
			{
				// Check data -> Fix data carries exactly one label, and the right click lands on
				// its graph position.
				TSEdgeLabel l = Ui.Get(() => ConfigureTests.Edge(h, 3, 4).labelList.Cast<TSEdgeLabel>().Single());
				ConfigureTests.Do(h, At => Gestures.Mouse(h, "OnMouseDown", At(l.x, l.y), MouseButtons.Right));
				// The single entry of Ui.Shown must name "Failed", the path's label, which shows
				// the dialog opened for the path and not for a step.
				Ui.Run(() => Gestures.Field<MenuItem>(h.Panel, "menuProperties").PerformClick(), Ui.Press(DialogResult.Cancel));
				Assert.Contains("Failed", Ui.Shown.Single());
			}
		}

		[Fact]
		public void SavePrompt_AStepDeclinedThereIsGoneFromTheJobsWorkflow()
		{
			using (Harness h = new Harness("Configuring job"))
			{
				ConfigureTests.DragPublish(h);
				Ui.Run(() => h.Graph.Focus());
				// Focusing the graph and then the host's combo box takes focus off the panel,
				// which brings up the save prompt; No declines it.
				Ui.Run(() => Gestures.Find<ComboBox>(h.Host).Focus(), Ui.Press(DialogResult.No));
				Ui.Run(() => { h.Host.Open("Committed job"); h.Host.Open("Configuring job"); });
				// Text nodes have no userObject, so this counts steps only: six, without the
				// dragged Publish.
				Assert.Equal(6, Harness.Nodes(h).Count(n => n.userObject != null));
				Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, h.ConfiguringJob.GetAllSteps());
				h.Click("ValidateCommand", Ui.Press(DialogResult.OK));
				Assert.Contains("The workflow is valid.", Ui.Shown.Single());
			}
		}

		[Theory]
		[InlineData("Committed job")]
		[InlineData("unassigned")]
		public void EditingGuards_CommittedJobOrNoRightsRefuseDeleteMoveResizeReconnect(string sCase)
		{
			using (Harness h = new Harness(sCase == "unassigned" ? "Configuring job" : sCase))
			{
				JTXJob pJob = sCase == "unassigned" ? h.ConfiguringJob : h.CommittedJob;
				Ui.Run(() => pJob.AssignedType = sCase == "unassigned" ? jtxAssignmentType.jtxAssignmentTypeUnassigned : pJob.AssignedType);
				Point e = ConfigureTests.Along(4, 6, 0.3);
				ConfigureTests.Do(h, At =>
				{
					// Fix data sits at (80, 140), 110 by 50, so (135, 165) is its corner. The
					// gestures try delete, move and resize, then select Fix data -> End and drag
					// its end at (170, 65) onto Publish.
					Gestures.Click(h, At(80, 140));
					Gestures.Key(h, Keys.Delete);
					Gestures.Drag(h, At(80, 140), At(120, 140));
					Gestures.Drag(h, At(135, 165), At(155, 185));
					Gestures.Click(h, At(e.X, e.Y));
					Gestures.Drag(h, At(170, 65), At(320, 140));
				});
				Assert.Empty(Ui.Shown);
				TSNode n = Harness.Node(h, "Fix data");
				// Position and size are still as laid out, so none of the gestures took effect.
				Assert.Equal(new[] { 80, 140, 110, 50 }, new[] { n.x, n.y, n.width, n.height });
				Assert.NotNull(ConfigureTests.Edge(h, 4, 6));
				Assert.NotNull(pJob.GetStep(4));
				Assert.NotNull(pJob.GetPath(4, 6));
			}
		}

		[Fact]
		public void PathTool_APathTouchingATextLabelIsRemoved()
		{
			using (Harness h = new Harness("Configuring job"))
			{
				h.Click("PathTool");
				// The drag starts on Publish and ends at (380, 420), which is on no step in s_pAt.
				ConfigureTests.Do(h, At => Gestures.Drag(h, At(320, 140), At(380, 420)));
				Assert.Empty(Ui.Shown);
				Assert.Equal(6, Ui.Get(() => h.Graph.selectedGraph.edgeList.length));
				Assert.Equal(new[] { 6 }, h.ConfiguringJob.GetAllNextSteps(5));
			}
		}

		[Fact]
		public void ReconnectPath_OntoATextLabelIsPutBack()
		{
			using (Harness h = new Harness("Configuring job"))
			{
				Point e = ConfigureTests.Along(4, 6, 0.3);
				// This is the same reconnect as in ConfigureTests, but the end is dropped at (380,
				// 420) instead of on Publish.
				ConfigureTests.Do(h, At => { Gestures.Click(h, At(e.X, e.Y)); Gestures.Drag(h, At(170, 65), At(380, 420)); });
				Assert.NotNull(ConfigureTests.Edge(h, 4, 6));
				Assert.Equal(new[] { 6 }, h.ConfiguringJob.GetAllNextSteps(4));
			}
		}
	}
}
