using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.TomSawyer;
using ESRI.ArcGIS.JTX.TomSawyer.ExtFactoryEx;
using ESRI.ArcGIS.JTX.Utilities;
using ESRI.ArcGIS.JTXUI.Forms;
using Xunit;

namespace ESRI.ArcGIS.JTXUI.Tests
{
	/// <summary>The Work jobs: commit, run, check, start, set current, assign and percent complete.</summary>
	public class WorkTests
	{
		internal static readonly int s_iGold = ColorTranslator.ToWin32(Color.Gold);

		internal static TSNode Node(Harness h, int iStepID)
		{
			return Ui.Get(() =>
			{
				foreach (TSNode n in h.Graph.selectedGraph.nodeList)
					if (n.userObject is IJTXStep && ((IJTXStep)n.userObject).StepID == iStepID)
						return n;
				return null;
			});
		}

		internal static int Fill(Harness h, int iStepID)
		{
			return Ui.Get(() => ((TSEShapeView)Node(h, iStepID).view).backgroundColor);
		}

		/// <summary>Clicks a step, as the user does on the diagram (the right button only presses: its menu item is then clicked).</summary>
		internal static void Press(Harness h, int iStepID, MouseButtons eButton)
		{
			TSNode n = Node(h, iStepID);
			Ui.Run(() =>
			{
				Point p = Gestures.At(h, n.x, n.y);
				if (eButton == MouseButtons.Left)
					Gestures.Click(h, p);
				else
					Gestures.Mouse(h, "OnMouseDown", p, eButton);
			});
		}

		internal static T Field<T>(object o, string sName)
		{
			return (T)o.GetType().GetField(sName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		/// <summary>An answer that picks an assignee (by its shown name) in a dialog's assignment tree, then OK.</summary>
		internal static Action<Form> Assign(string sShown)
		{
			return f =>
			{
				foreach (Control c in f.Controls)
					if (c is JobAssignmentTreeDropDown)
						foreach (TreeNode pFolder in Field<TreeView>(c, "m_treeAssignees").Nodes)
							foreach (TreeNode pNode in pFolder.Nodes)
								if (pNode.Text == sShown)
									c.GetType().GetMethod("Choose", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { pNode });
				((Button)f.AcceptButton).PerformClick();
			};
		}

		[Fact]
		public void CommitWorkflow_SetsStatus_UnassignedJobRefused()
		{
			using (Harness h = new Harness("Configuring job"))
			{
				JTXJob pJob = h.ConfiguringJob;
				IJTXStatus pWorking = h.Db.Config.GetStatus("Working");
				Ui.Run(() =>
				{
					ConfigurationCache.AutoStatusAssign = true;
					((IJTXStep3)pJob.GetStep(1)).StatusID = pWorking.ID;
					pJob.AssignedType = jtxAssignmentType.jtxAssignmentTypeUnassigned;
				});
				h.Click("CommitCommand");
				Assert.False(pJob.readyToWork);

				Ui.Run(() => pJob.AssignedType = jtxAssignmentType.jtxATUserName);
				h.Click("CommitCommand");
				Assert.Equal(jtxJobStage.jtxJobStageRevisionAndReview, pJob.Stage);
				Assert.Equal(new[] { 1 }, pJob.GetCurrentSteps());
				Assert.Equal("Working", pJob.Status.Name);
				Assert.Contains(h.Db.History, e => e.JobID == pJob.ID && e.Message == "Workflow committed");
				Assert.True(HostTests.BarVisible(h, "m_toolbarWorkflowExecution"));
				Assert.Equal(s_iGold, Fill(h, 1));
			}
		}

		[Fact]
		public void RunCurrentStep_ExecutesItAndMovesOnByItsExitCode()
		{
			using (Harness h = new Harness("Committed job"))
			{
				h.Click("CheckCommand");
				h.Click("CheckCommand");
				Assert.Equal(new[] { 3 }, h.CommittedJob.GetCurrentSteps());
				h.Click("RunCommand");
				Assert.Empty(Ui.Shown);
				Assert.Equal(new[] { 5 }, h.CommittedJob.GetCurrentSteps());
				Assert.Equal(s_iGold, Fill(h, 5));
				Assert.NotEqual(s_iGold, Fill(h, 3));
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
				Assert.Equal(s_iGold, Fill(h, 2));
				Assert.NotEqual(s_iGold, Fill(h, 1));
			}
		}

		[Fact]
		public void StartCurrentStep_MarksItStartedAndLogsIt()
		{
			using (Harness h = new Harness("Committed job"))
			{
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
				Press(h, 4, MouseButtons.Right);
				MenuItem pMenu = Field<MenuItem>(h.Panel, "menuSetCurrentStep");
				Assert.True(Ui.Get(() => pMenu.Visible));
				Ui.Run(() => pMenu.PerformClick());
				Assert.Equal(new[] { 4 }, h.CommittedJob.GetCurrentSteps());
				Assert.Equal(s_iGold, Fill(h, 4));
				Assert.NotEqual(s_iGold, Fill(h, 1));
			}
		}

		[Fact]
		public void AssignSelectedStep_ToAUser()
		{
			using (Harness h = new Harness("Committed job"))
			{
				Press(h, 5, MouseButtons.Left);
				h.Click("AssignCommand", Assign("Bob Reviewer"));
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
					foreach (Control c in f.Controls)
						if (c is NumericUpDown)
							((NumericUpDown)c).Value = 40;
					((Button)f.AcceptButton).PerformClick();
				});
				Assert.Equal(40, ((IJTXStep2)h.CommittedJob.GetStep(1)).StepPercComplete);
				Assert.StartsWith("Job updated", Ui.Get(() => h.Host.StatusMessage));
			}
		}
	}
}
