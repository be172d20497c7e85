/*
 * Tests how the panel reads a workflow's layout XML, draws it, saves it and reports validation
 * results. Workflow builds a new workflow from three of the sample job type's steps, stores a
 * layout under its ID and shows it. Drawn flattens the graph into one text line per node and per
 * edge, so a whole diagram can be compared in one assertion, even across a save and reload.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.TomSawyer;
using ESRI.ArcGIS.JTX.TomSawyer.ExtFactoryEx;
using ESRI.ArcGIS.JTX.Utilities;
using Xunit;

namespace ESRI.ArcGIS.JTXUI.Tests
{
	public class LayoutRuleTests
	{
		/// <summary>
		/// Step 1 carries every attribute, while steps 2 and 3 have only coordinates, so their size
		/// and colours fall back to defaults. The first path has colours and two bend points, the
		/// second has two return values, and the annotation sits at a negative Y.
		/// </summary>
		const string Layout = "<Workflow><Steps>"
			+ "<Step StepId=\"1\" Label=\"First\" Width=\"80\" Height=\"40\" Color=\"255\" OutlineColor=\"65280\" LabelColor=\"16711680\"><Coordinates X=\"10\" Y=\"20\"/></Step>"
			+ "<Step StepId=\"2\"><Coordinates X=\"200\" Y=\"20\"/></Step><Step StepId=\"3\"><Coordinates X=\"400\" Y=\"20\"/></Step></Steps>"
			+ "<Paths><Path SrcId=\"1\" DesId=\"2\" LineColor=\"128\" LabelColor=\"32768\"><Coordinates X=\"50\" Y=\"90\"/><Coordinates X=\"150\" Y=\"90\"/><Path_Object Default=\"True\"/></Path>"
			+ "<Path SrcId=\"2\" DesId=\"3\"><Path_Object Default=\"False\" NumRetVals=\"2\" RetVal0=\"3\" RetVal1=\"4\"/></Path></Paths>"
			+ "<Annotations><Annotation Label=\"Note\" Width=\"70\" Height=\"30\" Color=\"8421504\"><Coordinates X=\"300\" Y=\"-60\"/></Annotation></Annotations></Workflow>";

		/// <summary>Everything a user sees of the diagram, one line per node and per path.</summary>
		static List<string> Drawn(Harness h)
		{
			return Ui.Get(() =>
			{
				List<string> p = new List<string>();
				foreach (TSNode n in h.Graph.selectedGraph.nodeList)
				{
					TSEShapeView v = (TSEShapeView)n.view;
					p.Add(string.Join(" ", n.name, n.x, n.y, n.width, n.height, v.shape, v.backgroundColor, v.borderColor, v.nameColor));
				}
				foreach (TSEdge e in h.Graph.selectedGraph.edgeList)
				{
					Path pPath = (Path)e.userObject;
					// A null from GetValues is written as an empty list, and bends are written as
					// x:y pairs.
					p.Add(string.Join(" ", e.sourceNode.name, e.targetNode.name, e.view.color, pPath.Default, string.Join(",", pPath.GetValues() ?? new int[0]),
						string.Join(",", e.labelList.Cast<TSEdgeLabel>().Select(l => l.name + "/" + l.view.nameColor)),
						string.Join(",", e.buildPathNodeList().Cast<TSPNode>().Select(b => b.x + ":" + b.y))));
				}
				return p;
			});
		}

		/// <summary>A workflow definition of three steps (Edit data, Fix data, Publish) with its layout, shown in the panel.</summary>
		static JTXWorkflow Workflow(Harness h, string sPaths, string sLayout)
		{
			JTXWorkflow w = h.Db.Config.AddWorkflow("Rules");
			// Steps 2, 4 and 5 of the job type are added in order and become steps 1, 2 and 3 of
			// the workflow.
			foreach (int i in new[] { 2, 4, 5 })
				w.AddStep(h.JobType.GetStep(i).StepTypeID);
			// Each path is "a>b" or "a>b:code" with single-digit IDs. For example, "2>3:4" becomes
			// AddPath(2, 3, 4, "Retry"), while "1>2" gets code 52204 and an empty description.
			foreach (string s in sPaths.Split(' '))
				w.AddPath(s[0] - '0', s[2] - '0', s.Length > 3 ? int.Parse(s.Substring(4)) : 52204, s.Length > 3 ? "Retry" : "");
			w.SaveModel();
			// The layout is stored in the job type blob table under the workflow's ID before
			// SetWorkflow reads it.
			h.Db.StoreLayout(Constants.JTX_TABLE_JOB_TYPE_BLOB, w.ID, sLayout);
			Ui.Run(() => h.Panel.SetWorkflow(w));
			return w;
		}

		[Fact]
		public void LayoutXml_StepsPathsBendsAndAnnotationsAreReadAndSurviveSaveAndLoad()
		{
			using (Harness h = new Harness("Data edit"))
			{
				// The two 2>3 paths, with codes 3 and 4, become one edge holding both values.
				JTXWorkflow w = Workflow(h, "1>2 2>3:3 2>3:4", Layout);
				List<string> pDrawn = Drawn(h);
				// Steps 2 and 3 take the default size and colours, and the Default path shows no
				// values.
				Assert.Equal(new[] {
					"First 10 20 80 40 RECTANGLE 255 65280 16711680",
					"Fix data 200 20 100 50 DOCUMENT 14599344 0 0",
					"Publish 400 20 100 50 DATABASE 14599344 0 0",
					"Note 300 -60 70 30 RECTANGLE 8421504 0 0",
					"First Fix data 128 True  /32768 50:90,150:90",
					"Fix data Publish 0 False 3,4 Retry/0 " }, pDrawn);
				Assert.Empty(Ui.Shown);

				h.Click("SaveWorkflowCommand");
				string sSaved = h.Db.ReadLayout(Constants.JTX_TABLE_JOB_TYPE_BLOB, w.ID);
				Assert.Contains("<Path_Object Default=\"False\" NumRetVals=\"2\" RetVal0=\"3\" RetVal1=\"4\" />", sSaved);
				Ui.Run(() => h.Panel.SetWorkflow(w));
				// Reloading the saved layout draws exactly the same lines.
				Assert.Equal(pDrawn, Drawn(h));
			}
		}

		[Theory]
		[InlineData(0x204060, 0x7F9FBF)]
		[InlineData(0x0000FF, 0x5555FF)]
		public void FadeColor_ExecutedStepIsDrawnFadedButSavedWithItsOwnColours(int iColor, int iFaded)
		{
			using (Harness h = new Harness("Configuring job"))
			{
				h.Db.StoreLayout(Constants.JTX_TABLE_JOB_BLOB, h.ConfiguringJob.ID, "<Workflow><Steps><Step StepId=\"1\" Color=\"" + iColor
					+ "\" OutlineColor=\"" + iColor + "\" LabelColor=\"" + iColor + "\"><Coordinates X=\"0\" Y=\"0\"/></Step></Steps></Workflow>");
				h.ConfiguringJob.GetStep(1).HasBeenExecuted = true;
				h.ConfiguringJob.SaveModel();
				Ui.Run(() => h.Panel.ReloadWorkflow(h.ConfiguringJob));
				Assert.Equal(new[] { "Start 0 0 100 50 CAP " + iFaded + " " + iFaded + " " + iFaded }, Drawn(h));

				// The saved layout keeps the step's own colours, not the faded ones.
				h.Click("SaveWorkflowCommand");
				Assert.Contains("Color=\"" + iColor + "\" OutlineColor=\"" + iColor + "\" LabelColor=\"" + iColor + "\"",
					Harness.Layout(h));
			}
		}

		[Fact]
		public void LayoutXml_AStepTheWorkflowLacksStopsTheLoadAndLeavesNoPartialDiagram()
		{
			using (Harness h = new Harness("Data edit"))
			{
				// Step 9 is in the layout but not in the workflow, and the load leaves nothing
				// drawn, not even step 1.
				Workflow(h, "1>2", "<Workflow><Steps><Step StepId=\"1\"/><Step StepId=\"9\"/></Steps></Workflow>");
				Assert.StartsWith("\nCannot initialize the workflow at step 9", Ui.Shown.Single());
				Assert.Empty(Drawn(h));
			}
		}

		/// <summary>
		/// As a worked case, with "1&gt;3 2&gt;3" both steps 1 and 2 lack an incoming path, so Edit
		/// data and Fix data are named as start steps.
		/// </summary>
		[Theory]
		[InlineData("1>3 2>3", "", "The workflow has more than one start step:\n\nEdit data\nFix data")]
		[InlineData("1>2 1>3", "", "The workflow has more than one end step:\n\nFix data\nPublish")]
		[InlineData("1>2", "", "Some steps are not linked to the workflow:\n\nPublish")]
		[InlineData("1>2 2>2 2>3", "", "Some steps loop back to themselves:\n\nFix data")]
		[InlineData("1>2 2>3 3>1", "nofirst", "The workflow has no start step.")]
		[InlineData("1>2 2>3 3>1", "", "The workflow has no end step.")]
		[InlineData("1>2 2>3", "deltype", "The workflow is not valid.\n\n")]
		public void ValidateWorkflow_EachResultCodeGivesItsMessage(string sPaths, string sBreak, string sMessage)
		{
			using (Harness h = new Harness("Data edit"))
			{
				string sSteps = "", sLinks = "";
				// Steps are placed 150 apart on y 0, and every path is written as Default.
				foreach (int i in new[] { 1, 2, 3 })
					sSteps += "<Step StepId=\"" + i + "\"><Coordinates X=\"" + i * 150 + "\" Y=\"0\"/></Step>";
				foreach (string s in sPaths.Split(' '))
					sLinks += "<Path SrcId=\"" + s[0] + "\" DesId=\"" + s[2] + "\"><Path_Object Default=\"True\"/></Path>";
				JTXWorkflow w = Workflow(h, sPaths, "<Workflow><Steps>" + sSteps + "</Steps><Paths>" + sLinks + "</Paths></Workflow>");
				// On the cycle 1>2 2>3 3>1 the first step is set to 9, giving "no start step";
				// left alone, the same cycle gives "no end step".
				if (sBreak == "nofirst")
					w.SetFirstStep(9);
				if (sBreak == "deltype")
					h.Db.Config.DeleteStepType(w.GetStep(3).StepTypeID);
				// No declines the repair offered in the deltype case, and OK closes the result
				// message.
				h.Click("ValidateCommand", Ui.Press(DialogResult.No), Ui.Press(DialogResult.OK));
				if (sBreak == "deltype")
					Assert.Contains("Step 3 no longer has a step type. Repair the workflow?", Ui.Shown.First());
				Assert.Equal(sBreak == "deltype" ? 2 : 1, Ui.Shown.Count);
				// Carriage returns are removed, and only the text before the first "\nOK" is
				// compared.
				Assert.Equal("Incorrect Workflow\n" + sMessage, Ui.Shown.Last().Replace("\r", "").Split(new[] { "\nOK" }, 2, System.StringSplitOptions.None)[0]);
			}
		}
	}
}
