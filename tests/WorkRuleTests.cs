/*
 * Pins down the rules the Work commands follow on a committed job. They decide which of Run, Check
 * and Start are enabled, and how auto-run, self-check, skippable and concurrent steps choose the
 * next current step. They also fix which message each refusal shows and which assignees the assign
 * and properties dialogs offer under each privilege. Each test changes steps or the static
 * ConfigurationCache inside Ui.Run, then reads back enabled states, current steps or captured
 * dialog text.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.Utilities;
using ESRI.ArcGIS.JTXUI.Forms;
using ESRI.ArcGIS.JTXUI.Properties;
using Xunit;

namespace ESRI.ArcGIS.JTXUI.Tests
{
	/// <summary>The rules the Work jobs rest on: enabling, next-step choice, error messages, assignment privileges.</summary>
	public class WorkRuleTests
	{
		static bool Enabled(Harness h, string sCommand)
		{
			return Ui.Get(() => h.Tool(sCommand).SharedProps.Enabled);
		}

		static void SetCurrent(Harness h, int iStepID)
		{
			Ui.Run(() => h.CommittedJob.SetAsCurrentStep(iStepID, h.Panel));
		}

		// Steps: 1 Start (procedural), 3 Check data (executable, mandatory).
		[Theory]
		[InlineData(1, false, false, false, false, false, true, true)]
		[InlineData(3, false, false, false, false, true, false, true)]
		[InlineData(3, true, false, false, false, true, true, true)]
		[InlineData(3, false, true, false, false, true, false, false)]
		[InlineData(1, false, false, true, false, false, false, true)]
		[InlineData(1, false, false, false, true, false, false, false)]
		public void RunCheckStart_EnabledByTheCurrentStep(int iStep, bool bCanSkip, bool bStarted, bool bRequireStart, bool bHeld,
			bool bRun, bool bCheck, bool bStart)
		{
			// A procedural step can be checked and started but not run. The mandatory executable
			// step 3 can be run, and checked only when skippable. A started step can't be started
			// again. Requiring start on procedural steps blocks Check, and a hold on the job
			// disables all three.
			using (Harness h = new Harness("Committed job"))
			{
				SetCurrent(h, iStep);
				Ui.Run(() =>
				{
					IJTXStep2 pStep = (IJTXStep2)h.CommittedJob.GetStep(iStep);
					pStep.CanSkip = bCanSkip;
					pStep.HasBeenStarted = bStarted;
					// A static setting; every row assigns it, so no earlier row's value carries
					// over.
					ConfigurationCache.RequireCheckStartProceduralStep = bRequireStart;
					if (bHeld)
						h.CommittedJob.AddHold("waiting");
					h.Panel.RefreshJob();
				});
				Harness.Pump();
				Assert.Equal(new[] { bRun, bCheck, bStart },
					new[] { Enabled(h, "RunCommand"), Enabled(h, "CheckCommand"), Enabled(h, "StartCommand") });
				if (bRequireStart)
				{
					// Starting the procedural step meets the start requirement, so Check becomes
					// enabled.
					h.Click("StartCommand");
					Harness.Pump();
					Assert.True(Enabled(h, "CheckCommand"));
				}
			}
		}

		[Theory]
		[InlineData(false, 4)]
		[InlineData(true, 6)]
		public void Run_AnAutoRunStepGoesOnIntoTheNextAutoRunStep(bool bAutoRun, int iCurrent)
		{
			using (Harness h = new Harness("Committed job"))
			{
				Ui.Run(() =>
				{
					// Turns Fix data (4) into an executable step with step 3's program and
					// arguments, then gives step 3 arguments that exit with code 1, so step 3's
					// run leads to step 4.
					IJTXStepType pFix = (IJTXStepType)h.CommittedJob.GetStep(4), pCheck = (IJTXStepType)h.CommittedJob.GetStep(3);
					pFix.ExecutionType = jtxExecutionType.jtxExecutionTypeExecutable;
					pFix.ProgramCalled = pCheck.ProgramCalled;
					pFix.Arguments = pCheck.Arguments;
					pCheck.Arguments = new object[] { "-c", "\"exit 1\"" };
					// Step 4 is always auto-run. If step 3 is not, the job stops at 4; if it is,
					// the run goes on through step 4 and ends on 6.
					h.CommittedJob.GetStep(3).AutoRun = bAutoRun;
					h.CommittedJob.GetStep(4).AutoRun = true;
				});
				SetCurrent(h, 3);
				h.Click("RunCommand");
				Assert.Empty(Ui.Shown);
				Assert.Equal(new[] { iCurrent }, h.CommittedJob.GetCurrentSteps());
			}
		}

		[Fact]
		public void Run_ASelfCheckStepWaitsForItsCheck()
		{
			using (Harness h = new Harness("Committed job"))
			{
				// A self-check step stays current after its run until Check is pressed.
				Ui.Run(() => h.CommittedJob.GetStep(3).SelfCheck = true);
				SetCurrent(h, 3);
				h.Click("RunCommand");
				Assert.Equal(new[] { 3 }, h.CommittedJob.GetCurrentSteps());
				h.Click("CheckCommand");
				Assert.Empty(Ui.Shown);
				Assert.Equal(new[] { 5 }, h.CommittedJob.GetCurrentSteps());
			}
		}

		static string Options(Form f)
		{
			// Lists the ChooseNext choices in display order, comma-separated.
			return string.Join(",", ((ChooseNext)f).OptionList.Items.Cast<string>());
		}

		[Fact]
		public void NextStep_SeveralPathsAskTheUser_CancelKeepsTheStep()
		{
			using (Harness h = new Harness("Committed job"))
			{
				Ui.Run(() => h.CommittedJob.GetStep(3).CanSkip = true);
				SetCurrent(h, 3);
				string sOptions = null;
				// Cancel in the choice dialog must leave step 3 current.
				h.Click("CheckCommand", f => { sOptions = Options(f); f.DialogResult = DialogResult.Cancel; });
				Assert.Equal("Publish (5),Fix data (4)", sOptions);
				Assert.Equal(new[] { 3 }, h.CommittedJob.GetCurrentSteps());

				// Index 1 picks Fix data (4), the second entry listed.
				h.Click("CheckCommand", f => { ((ChooseNext)f).OptionList.SelectedIndex = 1; ((Button)f.AcceptButton).PerformClick(); });
				Assert.Equal(new[] { 4 }, h.CommittedJob.GetCurrentSteps());
				Assert.Equal(Harness.Gold, Harness.Fill(Harness.Node(h, 4)));
			}
		}

		[Fact]
		public void NextStep_SpawnOffersEachReturnCodesSteps_ThenOneMustBeSelected()
		{
			using (Harness h = new Harness("Committed job"))
			{
				Ui.Run(() =>
				{
					// Adds a path from step 3 to End (6) on return code 0, so with concurrency
					// Publish and End are offered together as one choice.
					h.CommittedJob.AddPath(3, 6, 0, "");
					h.CommittedJob.GetStep(3).CanSkip = true;
					h.CommittedJob.GetStep(3).CanSpawnConcurrency = true;
				});
				SetCurrent(h, 3);
				string sOptions = null;
				h.Click("CheckCommand", f => { sOptions = Options(f); f.DialogResult = DialogResult.OK; });
				Assert.Equal("Publish + End,Fix data", sOptions);
				// OK with the default choice makes both 5 and 6 current.
				Assert.Equal(new[] { 5, 6 }, h.CommittedJob.GetCurrentSteps());
				Harness.Pump();
				// With two current steps Check is disabled, and marking as started asks the user
				// to select one step.
				Assert.False(Enabled(h, "CheckCommand"));
				Ui.Run(() => h.Panel.MarkCurrentStepAsStarted());
				Assert.Contains(Resources.SelectOneStep, Ui.Shown.Single());

				// Selecting Publish on the diagram points the command at it; checking it removes 5
				// and leaves 6 current.
				WorkTests.Press(h, 5, MouseButtons.Left);
				h.Click("CheckCommand");
				Assert.Equal(new[] { 6 }, h.CommittedJob.GetCurrentSteps());
			}
		}

		[Theory]
		[InlineData("Inapplicable", false, "NotDesktopStep")]
		[InlineData("Dependent", false, "StepDependOnStep")]
		[InlineData("WaitsForJob", false, "Job 2 waits for job(s) 1.")]
		[InlineData("User", false, "StepNotYours")]
		[InlineData("Group", false, "StepAssignedToGroup")]
		[InlineData("Stale", false, "StepExecError")]
		[InlineData("NoProgram", false, "StepExecError")]
		[InlineData("Mandatory", true, "StepNotSkip")]
		[InlineData("Dependent", true, "StepDependOnStep")]
		[InlineData("WaitsForJob", true, "StepDependOnJob")]
		[InlineData("User", true, "StepNotYours")]
		[InlineData("Group", true, "StepAssignedToGroup")]
		[InlineData("Stale", true, "The step could not be marked as done: Step 1 is not a current step of job 2.")]
		public void RefusedRunOrCheck_ShowsTheErrorsMessage(string sCase, bool bCheck, string sMessage)
		{
			using (Harness h = new Harness("Committed job"))
			{
				JTXJob pJob = h.CommittedJob;
				// Picks the current step each case needs: 3 for the executable mandatory step, 4
				// for the dependency case, and 1 otherwise.
				SetCurrent(h, sCase == "Mandatory" || sCase == "NoProgram" ? 3 : sCase == "Dependent" ? 4 : 1);
				Ui.Run(() =>
				{
					if (sCase == "Dependent")
					{
						// Two paths from step 4 under the same return code, with concurrency, make
						// steps 2 and 3 current together after the check. Step 3 is then pressed,
						// so the command acts on it while step 2 is still current.
						pJob.AddPath(4, 2, 52204, "");
						pJob.AddPath(4, 3, 52204, "");
						pJob.GetStep(4).CanSpawnConcurrency = true;
						h.Panel.CheckCurrentStep();
					}
					if (sCase == "WaitsForJob")
						h.Db.Jobs.AddDependency(pJob.ID, h.ConfiguringJob.ID, jtxDependencyType.jtxStepDependent, 1);
					if (sCase == "User" || sCase == "Group")
					{
						pJob.GetStep(1).AssignedType = sCase == "User" ? jtxAssignmentType.jtxATUserName : jtxAssignmentType.jtxATGroupName;
						pJob.GetStep(1).AssignedTo = sCase == "User" ? "bob" : "Reviewers";
					}
					if (sCase == "NoProgram")
						((IJTXStepType)pJob.GetStep(3)).ProgramCalled = "/no/such/program";
					// Moves the job to step 2 without telling the panel, so the panel still acts
					// on step 1 and is refused.
					if (sCase == "Stale")
						pJob.SetAsCurrentStep(2, null);
				});
				if (sCase == "Dependent")
					WorkTests.Press(h, 3, MouseButtons.Left);
				Ui.Run(() => { if (bCheck) h.Panel.CheckCurrentStep(); else h.Panel.RunCurrentStep(); });
				// Looks the expected text up as a static resource property of that name. Names
				// with no such property, such as the literal sentences, are compared as they
				// stand.
				string sResource = (string)typeof(Resources).GetProperty(sMessage, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)?.GetValue(null);
				// Each refusal must show exactly one message.
				Assert.Single(Ui.Shown);
				Assert.Contains(sResource ?? sMessage, Ui.Shown[0]);
			}
		}

		/// <summary>The assignees each dialog offers: "on"/"off", the tree's items, and the assignee shown.</summary>
		static string Offered(Form f)
		{
			JobAssignmentTreeDropDown t = Gestures.Find<JobAssignmentTreeDropDown>(f);
			string s = t.Enabled ? "on" : "off";
			foreach (TreeNode pFolder in Gestures.Field<TreeView>(t, "m_treeAssignees").Nodes)
				foreach (TreeNode pNode in pFolder.Nodes)
					s += "," + pNode.Text;
			// Cancels after reading, so the dialog changes nothing.
			f.DialogResult = DialogResult.Cancel;
			return s + "|" + t.Text;
		}

		[Theory]
		[InlineData(Constants.PRIV_ASSIGN_ANY_STEP, 0, "", "on,Editors,Reviewers,Current User,Ann Editor,Bob Reviewer|")]
		[InlineData(Constants.PRIV_GROUP_STEP_ASSIGN, 1, "me", "on,Editors,Current User,Ann Editor|Current User")]
		[InlineData(Constants.PRIV_INDIVIDUAL_STEP_ASSIGN, 1, "me", "on,Editors,Current User|Current User")]
		[InlineData(Constants.PRIV_GROUP_STEP_ASSIGN, 2, "Editors", "on,Editors,Current User,Ann Editor|Editors")]
		[InlineData(Constants.PRIV_GROUP_STEP_ASSIGN, 1, "bob", "off|Bob Reviewer")]
		[InlineData(Constants.PRIV_GROUP_STEP_ASSIGN, 2, "Reviewers", "off|Reviewers")]
		[InlineData(Constants.PRIV_GROUP_STEP_ASSIGN, 1, "gone", "on,Editors,Current User,Ann Editor|")]
		[InlineData(Constants.PRIV_GROUP_STEP_ASSIGN, 0, "", "off|")]
		[InlineData("", 1, "me", "off|Current User")]
		public void AssignStep_OffersWhatThePrivilegesAllow_AsStepProperties(string sPrivilege, int iType, string sTo, string sOffered)
		{
			// Assign-any offers every group and user. The group privilege offers the user's own
			// group and its members, and the individual privilege only the current user. An
			// assignee beyond that reach, or no privilege, disables the tree but still shows the
			// assignee. An unknown user name leaves the tree enabled with nothing shown.
			using (Harness h = new Harness("Committed job"))
			{
				string sAssign = "", sProperties = "";
				Ui.Run(() =>
				{
					// Privileges are a shared static list; clearing it first leaves exactly the
					// row's privilege.
					ConfigurationCache.GetPrivileges().Clear();
					ConfigurationCache.GetPrivileges().Add(sPrivilege);
					IJTXStep pStep = h.CommittedJob.GetStep(5);
					// The rows pair type 1 with user names and type 2 with group names.
					pStep.AssignedType = (jtxAssignmentType)iType;
					// "me" stands for the harness's current user name.
					pStep.AssignedTo = sTo == "me" ? h.Db.CurrentUserName : sTo;
				});
				WorkTests.Press(h, 5, MouseButtons.Left);
				h.Click("AssignCommand", f => sAssign = Offered(f));
				// The properties dialog must offer exactly what the assign command offers.
				Ui.Run(() => Gestures.Field<MenuItem>(h.Panel, "menuProperties").PerformClick(), f => sProperties = Offered(f));
				Assert.Equal(sOffered, sAssign);
				Assert.Equal(sOffered, sProperties);
			}
		}

		[Fact]
		public void StepProperties_OKKeepsAnAssigneeTheUserMayNotReassign()
		{
			using (Harness h = new Harness("Committed job"))
			{
				Ui.Run(() =>
				{
					ConfigurationCache.GetPrivileges().Clear();
					ConfigurationCache.GetPrivileges().Add(Constants.PRIV_GROUP_STEP_ASSIGN);
					h.CommittedJob.GetStep(5).AssignedType = jtxAssignmentType.jtxATUserName;
					h.CommittedJob.GetStep(5).AssignedTo = "bob";
				});
				WorkTests.Press(h, 5, MouseButtons.Left);
				// OK in the properties dialog, with the tree disabled for this assignee, must
				// store the same assignee again.
				Ui.Run(() => Gestures.Field<MenuItem>(h.Panel, "menuProperties").PerformClick(), f => ((Button)f.AcceptButton).PerformClick());
				Assert.Equal(new object[] { jtxAssignmentType.jtxATUserName, "bob" }, new object[] { h.CommittedJob.GetStep(5).AssignedType, h.CommittedJob.GetStep(5).AssignedTo });
			}
		}
	}
}
