/*
 * Walks a job through the Work toolbar and diagram as a user would: committing the workflow,
 * running, checking or starting the current step, setting another step current from the context
 * menu, assigning a step and changing its percent complete. Each test opens a fresh harness job
 * and acts through a tool click or a mouse gesture at a step's diagram position. It then checks
 * the job's current steps, step flags, history and notifications, and the gold fill that marks a
 * current step.
 */
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.TomSawyer;
using ESRI.ArcGIS.JTX.Utilities;
using Xunit;
using static ESRI.ArcGIS.JTXUI.Tests.Harness;

namespace ESRI.ArcGIS.JTXUI.Tests
{
	/// <summary>The Work jobs: commit, run, check, start, set current, assign and percent complete.</summary>
	public class WorkTests
	{
		/// <summary>Clicks a step, as the user does on the diagram (the right button only presses: its menu item is then clicked).</summary>
		internal static void Press(Harness h, int iStepID, MouseButtons eButton)
		{
			// Aims at the step's centre, given in graph coordinates and converted to a screen
			// point by Gestures.At.
			TSNode n = Node(h, iStepID);
			Ui.Run(() =>
			{
				Point p = Gestures.At(h, n.x, n.y);
				// A right press only sends mouse-down, which raises the context menu and leaves
				// the caller to click the item.
				if (eButton == MouseButtons.Left)
					Gestures.Click(h, p);
				else
					Gestures.Mouse(h, "OnMouseDown", p, eButton);
			});
		}

		[Fact]
		public void CommitWorkflow_SetsTheFirstStepsStatus_UnassignedJobRefused()
		{
			using (Harness h = new Harness("Unassigned job"))
			{
				// An unassigned job can't be committed: the command is disabled afterwards and job
				// 3 is not ready to work.
				h.Click("CommitCommand");
				Assert.False(Ui.Get(() => h.Tool("CommitCommand").SharedProps.Enabled));
				Assert.False(((IJTXWorkflowExecution)h.Db.Jobs.GetJob(3)).readyToWork);

				// Committing the configuring job moves it to the revision-and-review stage with
				// step 1 current and status Created.
				Ui.Run(() => h.Host.Open("Configuring job"));
				JTXJob pJob = h.ConfiguringJob;
				h.Click("CommitCommand");
				Assert.Equal(jtxJobStage.jtxJobStageRevisionAndReview, pJob.Stage);
				Assert.Equal(new[] { 1 }, pJob.GetCurrentSteps());
				Assert.Equal("Created", pJob.Status.Name);
				Assert.Equal("Job updated: Workflow, status Created", Ui.Get(() => h.Host.EventMessage));
				Assert.Contains(h.Db.History, e => e.JobID == pJob.ID && e.Message == "Workflow committed");
				Assert.True(HostTests.BarVisible(h, "m_toolbarWorkflowExecution"));
				Assert.Equal(Gold, Fill(Node(h, 1)));
			}
		}

		[Fact]
		public void RunCurrentStep_ExecutesItAndMovesOnByItsExitCode()
		{
			using (Harness h = new Harness("Committed job"))
			{
				// Two checks take the job from Start through step 2 to Check data (3).
				h.Click("CheckCommand");
				h.Click("CheckCommand");
				Assert.Equal(new[] { 3 }, h.CommittedJob.GetCurrentSteps());
				// Running step 3 exits with the code whose path leads to Publish (5), and shows no
				// message.
				h.Click("RunCommand");
				Assert.Empty(Ui.Shown);
				Assert.Equal(new[] { 5 }, h.CommittedJob.GetCurrentSteps());
				Assert.Equal(Gold, Fill(Node(h, 5)));
				Assert.NotEqual(Gold, Fill(Node(h, 3)));
			}
		}

		[Fact]
		public void CheckCurrentStep_MarksItDoneAndHighlightsTheNext()
		{
			using (Harness h = new Harness("Committed job"))
			{
				h.Click("CheckCommand");
				Assert.True(h.CommittedJob.GetStep(1).HasBeenExecuted);
				Assert.Equal(new[] { 2 }, h.CommittedJob.GetCurrentSteps());
				Assert.Equal(Gold, Fill(Node(h, 2)));
				Assert.NotEqual(Gold, Fill(Node(h, 1)));
			}
		}

		[Fact]
		public void StartCurrentStep_MarksItStartedAndLogsIt()
		{
			using (Harness h = new Harness("Committed job"))
			{
				// Once the step has started, Start is disabled for it.
				h.Click("StartCommand");
				Assert.True(((IJTXStep2)h.CommittedJob.GetStep(1)).HasBeenStarted);
				Assert.Contains(h.Db.History, e => e.JobID == h.CommittedJob.ID && e.Message == "Started Start (1)");
				Harness.Pump();
				Assert.False(Ui.Get(() => h.Tool("StartCommand").SharedProps.Enabled));
			}
		}

		[Fact]
		public void SetCurrentStep_FromTheContextMenu()
		{
			using (Harness h = new Harness("Committed job"))
			{
				// A right press on step 4 must make Set Current Step visible in the menu.
				Press(h, 4, MouseButtons.Right);
				MenuItem pMenu = Gestures.Field<MenuItem>(h.Panel, "menuSetCurrentStep");
				Assert.True(Ui.Get(() => pMenu.Visible));
				Ui.Run(() => pMenu.PerformClick());
				Assert.Equal(new[] { 4 }, h.CommittedJob.GetCurrentSteps());
				Assert.Equal(Gold, Fill(Node(h, 4)));
				Assert.NotEqual(Gold, Fill(Node(h, 1)));
			}
		}

		[Fact]
		public void AssignSelectedStep_ToAUser()
		{
			using (Harness h = new Harness("Committed job"))
			{
				Press(h, 5, MouseButtons.Left);
				// Picks the assignee by display name, while the step stores the user name.
				h.Click("AssignCommand", f => { Gestures.Assign(f, "Bob Reviewer"); ((Button)f.AcceptButton).PerformClick(); });
				IJTXStep pStep = h.CommittedJob.GetStep(5);
				Assert.Equal(jtxAssignmentType.jtxATUserName, pStep.AssignedType);
				Assert.Equal("bob", pStep.AssignedTo);
				Assert.Contains(h.Db.History, e => e.Message == "Assigned Publish (5) to bob");
				Assert.Contains(h.Db.Notifications, n => n.NotificationType == Constants.NOTIF_STEP_ASSIGNED && n.Subject == "Step Publish (5) assigned to bob");
			}
		}

		[Fact]
		public void ChangeCurrentStepPercentComplete()
		{
			using (Harness h = new Harness("Committed job"))
			{
				h.Click("ChangeStepPercentage", f =>
				{
					// Sets every up-down control on the percentage dialog to 40.
					foreach (Control c in f.Controls)
						if (c is NumericUpDown)
							((NumericUpDown)c).Value = 40;
					((Button)f.AcceptButton).PerformClick();
				});
				Assert.Equal(40, ((IJTXStep2)h.CommittedJob.GetStep(1)).StepPercComplete);
				Assert.StartsWith("Job updated", Ui.Get(() => h.Host.EventMessage));
			}
		}
	}
}
