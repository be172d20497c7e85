/*
 * Tests how the workflow panel sits in its host window: which toolbar and step tree it shows, how
 * step states colour the nodes, where layouts are read from and saved, and what messages and
 * events reach the host. Every test but the first opens a sample through Harness. BarVisible, Drag
 * and Reload reach the toolbar manager, the select tool and the host's tool strip. Colours are
 * compared as Win32 integers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.TomSawyer;
using ESRI.ArcGIS.JTX.TomSawyer.ExtFactoryEx;
using ESRI.ArcGIS.JTX.Utilities;
using Infragistics.Win.UltraWinToolbars;
using WorkflowHost;
using Xunit;
using static ESRI.ArcGIS.JTXUI.Tests.Harness;

namespace ESRI.ArcGIS.JTXUI.Tests
{
	public class HostTests
	{
		/// <summary>
		/// ColorTranslator.ToWin32 packs the colour as 0x00BBGGRR, so it compares with the integer
		/// fills below.
		/// </summary>
		static readonly int Blue = ColorTranslator.ToWin32(Color.LightSteelBlue);
		/// <summary>
		/// The fill expected for steps already passed.
		/// </summary>
		const int FadedFill = 0xFAE0CC;

		[Fact]
		public void PanelShowsAnEmptyJobTypeInAHostWindow()
		{
			List<object> pItems = new List<object>();
			// This test has no Harness, so it creates, shows and disposes the host itself.
			JTXDatabase pDb = SampleDatabase.Build(pItems);
			JTXJobType pEmpty = pDb.Config.AddJobType("Empty");
			HostForm pHost = null;
			Ui.Run(() =>
			{
				pHost = new HostForm(pDb, pItems);
				pHost.Show();
				pHost.Panel.SetJobType(pEmpty);
			});
			Assert.Empty(Ui.Shown);
			// A job type with no steps draws no nodes and raises no message.
			Assert.Equal(0, Ui.Get(() => pHost.Panel.WorkflowControl.selectedGraph.nodeList.length));
			Ui.Run(() => pHost.Dispose());
		}

		internal static bool BarVisible(Harness h, string sBar)
		{
			// Looks the bar up by key in the toolbars manager of the panel's first dock area.
			return Ui.Get(() => h.Panel.Controls.OfType<UltraToolbarsDockArea>().First().ToolbarsManager.Toolbars[sBar].Visible);
		}

		/// <summary>Drags a node by the mouse with the select tool, by dx, dy in graph units.</summary>
		internal static void Drag(Harness h, TSNode n, int dx, int dy)
		{
			Ui.Run(() =>
			{
				// Centring the view on the node puts its centre, where the press lands, inside the
				// panel.
				Gestures.View(h, n.x, n.y);
				Gestures.Drag(h, Gestures.At(h, n.x, n.y), Gestures.At(h, n.x + dx, n.y + dy));
			});
		}

		[Fact]
		public void ShowJob_CommittedJobDrawsItsLayoutHighlightsCurrentAndFadesDoneSteps()
		{
			using (Harness h = new Harness("Committed job"))
			{
				// The seven nodes are the six steps and the "Sample workflow" rectangle.
				Assert.Equal(7, Nodes(h).Count);
				TSNode pCheck = Node(h, "Check data");
				Assert.Equal(new object[] { TSENodeShape.DIAMOND, 200, 240, 110, 50 }, new object[] { ((TSEShapeView)pCheck.view).shape, pCheck.x, pCheck.y, pCheck.width, pCheck.height });
				Assert.Equal(TSENodeShape.CAP, ((TSEShapeView)Node(h, "Start").view).shape);
				Assert.Equal(TSENodeShape.RECTANGLE, ((TSEShapeView)Node(h, "Sample workflow").view).shape);
				List<string> pLabels = Ui.Get(() => h.Graph.selectedGraph.edgeList.Cast<TSEdge>().SelectMany(e => e.labelList.Cast<TSEdgeLabel>()).Select(l => l.name).ToList());
				Assert.Contains("Passed", pLabels);
				Assert.Contains("Failed", pLabels);
				Assert.True(BarVisible(h, "m_toolbarWorkflowExecution"));
				Assert.False(BarVisible(h, "m_toolbarWorkflowConfig"));
				Assert.False(Ui.Get(() => Gestures.Find<TreeView>(h.Panel).Visible));
				Assert.Equal(Gold, Fill(Node(h, "Start")));
				// A description whose first word fills a line wraps into a tooltip that starts with it.
				Ui.Run(() =>
				{
					((IJTXStepType)h.CommittedJob.GetStep(5)).Description = "http://localhost/guidelines/publishing-reviewed-data then publish";
					// The description change only shows after ReloadWorkflow rebuilds the nodes.
					h.Panel.ReloadWorkflow(h.CommittedJob);
				});
				Assert.Equal("http://localhost/guidelines/publishing-reviewed-data\nthen publish", Node(h, "Publish").toolTipText);

				// The engine moves on outside the panel (Start, Edit data checked, Check data run: exit 0), then the host refreshes.
				IJTXWorkflowExecution3 pExec = h.CommittedJob;
				Ui.Run(() =>
				{
					pExec.RunStep(1, true, false, false, null);
					pExec.RunStep(2, true, false, false, null);
					pExec.RunStep(3, false, false, false, null);
					h.Panel.RefreshJob();
				});
				// Publish is now current, End keeps the plain blue, and every step before Publish
				// is faded, Fix data included, though no RunStep named it.
				Assert.Equal(Gold, Fill(Node(h, "Publish")));
				Assert.Equal(Blue, Fill(Node(h, "End")));
				foreach (string s in new[] { "Start", "Edit data", "Check data", "Fix data" })
					Assert.Equal(FadedFill, Fill(Node(h, s)));
			}
		}

		/// <summary>The host's Reload button on its tool strip.</summary>
		static void Reload(Harness h)
		{
			// StatusStrip derives from ToolStrip, so it is excluded to reach the host's own tool
			// strip.
			Ui.Run(() => h.Host.Controls.OfType<ToolStrip>().First(t => !(t is StatusStrip)).Items.OfType<ToolStripButton>().Single(b => b.Text == "Reload").PerformClick());
		}

		[Fact]
		public void ShowJob_ConfiguringJobShowsConfigToolbarAndStepTypes_ResetAndReloadFromTheHost()
		{
			using (Harness h = new Harness("Configuring job"))
			{
				Assert.True(BarVisible(h, "m_toolbarWorkflowConfig"));
				Assert.False(BarVisible(h, "m_toolbarWorkflowExecution"));
				Assert.True(Ui.Get(() => Gestures.Find<TreeView>(h.Panel).Visible));
				// In the configuring job, Start is drawn blue, not gold.
				Assert.Equal(Blue, Fill(Node(h, "Start")));

				// The stored layout names only step 2, at (5, 6) and with no size.
				h.Db.StoreLayout(Constants.JTX_TABLE_JOB_BLOB, h.ConfiguringJob.ID, "<Workflow><Steps><Step StepId=\"2\"><Coordinates X=\"5\" Y=\"6\"/></Step></Steps></Workflow>");
				Reload(h);
				TSNode pEdit = Node(h, "Edit data");
				// After Reload only that step is drawn, at its stored position and at the default
				// 100 by 50.
				Assert.Equal(new[] { 1, 5, 6, 100, 50 }, new[] { Nodes(h).Count, pEdit.x, pEdit.y, pEdit.width, pEdit.height });

				// With no job the diagram is emptied and the panel disabled. Opening a job enables
				// it again, and opening two jobs at once draws nothing.
				Ui.Run(() => h.Host.Open("(no job)"));
				Assert.Empty(Nodes(h));
				Assert.False(h.Panel.Enabled);
				Ui.Run(() => h.Host.Open("Configuring job"));
				Assert.True(h.Panel.Enabled);
				Ui.Run(() => h.Host.Open("Jobs 1 and 2"));
				Assert.Empty(Nodes(h));
			}
		}

		[Fact]
		public void EditJobTypeAndWorkflow_LayoutReadFromAndSavedToTheJobTypeRow()
		{
			using (Harness h = new Harness("Data edit"))
			{
				Assert.True(BarVisible(h, "m_toolbarWorkflowConfig"));
				Assert.Equal(7, Nodes(h).Count);
				// The job's layout is captured before the edit, to show afterwards that the job
				// type is saved apart from it.
				string sJobLayout = Layout(h);

				// Moves Publish from x 320 to 360, the value then found in the job type row.
				Drag(h, Node(h, "Publish"), 40, 0);
				h.Click("SaveWorkflowCommand");

				Assert.Contains("<Step StepId=\"5\" Label=\"Publish\" Width=\"110\" Height=\"50\"", h.Db.ReadLayout(Constants.JTX_TABLE_JOB_TYPE_BLOB, h.JobType.ID));
				Assert.Contains("<Coordinates X=\"360\" Y=\"140\" />", h.Db.ReadLayout(Constants.JTX_TABLE_JOB_TYPE_BLOB, h.JobType.ID));
				Assert.Equal(sJobLayout, Layout(h));

				Ui.Run(() => h.Host.Open("Review"));
				Assert.Equal(new[] { "Start", "Data approved?", "End" }, Nodes(h).Select(n => n.name));
				Assert.True(BarVisible(h, "m_toolbarWorkflowConfig"));

				// A job type saved for the first time gets its row.
				JTXJobType pNew = h.Db.Config.AddJobType("New");
				Ui.Run(() => h.Panel.SetJobType(pNew));
				h.Click("SaveWorkflowCommand");
				// The save creates the row, so ReadLayout then returns a layout.
				Assert.NotNull(h.Db.ReadLayout(Constants.JTX_TABLE_JOB_TYPE_BLOB, pNew.ID));
			}
		}

		[Fact]
		public void TellHost_StepRunsRaiseJobUpdatedAndInvalidated_ClosingShows_SwitchingResets_CaptionTitleTooltipIcon()
		{
			using (Harness h = new Harness("Committed job"))
			{
				int iUpdated = 0;
				List<int> pInvalidated = new List<int>();
				Ui.Run(() =>
				{
					h.Panel.OnJobUpdated += (s, e) => iUpdated++;
					h.Panel.OnJobInvalidated += (s, e) => pInvalidated.Add(e.JobID);
				});
				// Checking Start enters "Edit data", whose status the job takes.
				h.Click("CheckCommand");
				// One check gives exactly one update and one invalidation, for the committed job,
				// and the host shows the invalidation.
				Assert.Equal(1, iUpdated);
				Assert.Equal(new[] { h.CommittedJob.ID }, pInvalidated);
				Assert.Equal("Job " + h.CommittedJob.ID + " invalidated", Ui.Get(() => h.Host.EventMessage));

				// Making End (6) current and checking it closes the job.
				Ui.Run(() => h.CommittedJob.SetAsCurrentStep(6, h.Panel));
				h.Click("CheckCommand");
				Assert.Equal(new[] { "The job is closed.", "Job updated: Workflow, status Working" }, Ui.Get(() => new[] { h.Host.StatusMessage, h.Host.EventMessage }));
				Ui.Run(() => h.Host.Open("Configuring job"));
				// Opening another job resets the status to Ready and clears the event message.
				Assert.Equal(new[] { "Ready", "" }, Ui.Get(() => new[] { h.Host.StatusMessage, h.Host.EventMessage }));
				ToolStripItem pLabel = Ui.Get(() => h.Host.Controls.OfType<ToolStrip>().First(t => !(t is StatusStrip)).Items[0]);
				// The window text, the tool-strip label and its tooltip all read Workflow, and the
				// label carries an icon.
				Assert.Equal(new[] { "Workflow", "Workflow", "Workflow" }, new[] { h.Host.Text, pLabel.Text, pLabel.ToolTipText });
				Assert.NotNull(pLabel.Image);
			}
		}

		[Fact]
		public void StepTypeLibrary_TreeByExecutionTypeAndSearchFilters()
		{
			using (Harness h = new Harness("Configuring job"))
			{
				// Renders the tree as one "Folder: child, child" line per top-level folder.
				Func<string[]> pTree = () => Ui.Get(() => Gestures.Find<TreeView>(h.Panel).Nodes.Cast<TreeNode>()
					.Select(f => f.Text + ": " + string.Join(", ", f.Nodes.Cast<TreeNode>().Select(n => n.Text))).ToArray());
				Assert.Equal(new[] { "Procedural: Start, Edit data, Fix data, Publish, End", "Executables: Check data, Check data (fails)",
					"Programs: Export report", "Questions: Data approved?", "Files and URLs: Open guidelines" }, pTree());
				// The filter ignores case, so "DATA" keeps Edit data, Fix data, both Check data
				// entries and Data approved?. Folders with no match stay, listed empty.
				Ui.Run(() => Gestures.Find<TextBox>(h.Panel).Text = "DATA");
				Assert.Equal(new[] { "Procedural: Edit data, Fix data", "Executables: Check data, Check data (fails)",
					"Programs: ", "Questions: Data approved?", "Files and URLs: " }, pTree());
			}
		}

		[Fact]
		public void ValidateWorkflow_ReportsValidAndRepairsAWorkflowThatDiffersFromTheDiagram()
		{
			using (Harness h = new Harness("Data edit"))
			{
				h.Click("ValidateCommand", Ui.Press(DialogResult.OK));
				Assert.Contains("The workflow is valid.", Ui.Shown.Single());

				// Adds a step to the stored job type that the diagram lacks, so the two differ.
				h.JobType.AddStep(h.JobType.GetStep(2).StepTypeID);
				// Yes accepts the repair and OK closes the next message. Afterwards the extra step
				// is gone and the count is back to six.
				h.Click("ValidateCommand", Ui.Press(DialogResult.Yes), Ui.Press(DialogResult.OK));
				Assert.Contains("The diagram and the stored workflow differ", Ui.Shown[0]);
				Assert.Contains("The workflow is valid.", Ui.Shown[1]);
				Assert.Equal(6, h.JobType.GetAllSteps().Length);
			}
		}

		[Fact]
		public void SaveWorkflow_SaveCommandAndThePromptOnLeavingThePanel()
		{
			using (Harness h = new Harness("Configuring job"))
			{
				// Moves Fix data down from y 140 to 170, which the command then saves.
				Drag(h, Node(h, "Fix data"), 0, 30);
				h.Click("SaveWorkflowCommand");
				Assert.Contains("<Coordinates X=\"80\" Y=\"170\" />", Layout(h));

				// The second move, to y 200, is left unsaved until taking focus off the panel
				// prompts; Yes saves it and OK answers the next dialog.
				Drag(h, Node(h, "Fix data"), 0, 30);
				Ui.Run(() => h.Graph.Focus());
				Ui.Run(() => Gestures.Find<ComboBox>(h.Host).Focus(), Ui.Press(DialogResult.Yes), Ui.Press(DialogResult.OK));
				Assert.Contains("The workflow has changed. Save it?", Ui.Shown[0]);
				Assert.Contains("<Coordinates X=\"80\" Y=\"200\" />", Layout(h));
				// The save is logged in the history and reported on the host's status line, and
				// the step tree stays visible.
				Assert.Equal("Workflow updated", h.Db.History.Last().Message);
				Assert.Equal("The job workflow was updated.", Ui.Get(() => h.Host.StatusMessage));
				Assert.True(Ui.Get(() => Gestures.Find<TreeView>(h.Panel).Visible));
			}
		}
	}
}
