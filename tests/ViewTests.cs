/*
 * Exercises the workflow diagram's view tools. Toolbar commands are clicked by key, mouse gestures
 * are sent at graph coordinates converted to screen points by G.At, and results are read back from
 * nodes, labels, the zoom level and the saved layout. Graph y points up, so a node's top edge is
 * its y plus half its height. The layout rules are also invoked directly by reflection on a
 * standalone graph control, and each rule is checked against three fixed rectangles.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.JTX.TomSawyer;
using ESRI.ArcGIS.JTX.TomSawyer.ExtFactoryEx;
using Infragistics.Win.UltraWinToolbars;
using Xunit;
using static ESRI.ArcGIS.JTXUI.Tests.Harness;
using G = ESRI.ArcGIS.JTXUI.Tests.Gestures;

namespace ESRI.ArcGIS.JTXUI.Tests
{
	/// <summary>The layout, colour and view jobs: align, distribute, resize, colour pickers, zoom, pan, print, select and identify.</summary>
	public class ViewTests
	{
		/// <summary>
		/// Formats a node as centre x,y and size, the form every layout assertion compares against.
		/// </summary>
		static string Box(TSNode n)
		{
			return n.x + "," + n.y + " " + n.width + "x" + n.height;
		}

		[Fact]
		public void AlignDistributeResize_ToolbarToolsMoveAndSizeTheSelectedSteps()
		{
			using (Harness h = new Harness("Data edit"))
			{
				Harness.Pump();
				// With nothing selected, the align tools start disabled.
				Assert.False(h.Tool("AlignTopCommand").SharedProps.Enabled);
				// A band round Fix data (80,140), Publish (320,140) and End (200,40), all 110x50; then End's top-right corner dragged out.
				Ui.Run(() =>
				{
					G.View(h, 200, 200);
					// Band-selects from (0,180) to (400,0), taking in Fix data, Publish and End
					// but not Check data at y 240.
					G.Drag(h, G.At(h, 0, 180), G.At(h, 400, 0));
					// Drags End's top-right corner at (255,65) 20 right and 10 up, which resizes
					// every selected step to 130x60. End keeps its left edge 145 and bottom 15, so
					// its centre becomes 145+65 = 210 and 15+30 = 45, while the other two stay
					// centred.
					G.Drag(h, G.At(h, 255, 65), G.At(h, 275, 75));
				});
				Assert.Equal(new[] { "80,140 130x60", "320,140 130x60", "210,45 130x60" }, new[] { "Fix data", "Publish", "End" }.Select(s => Box(Node(h, s))));
				h.Click("AlignTopCommand");
				h.Click("DistributeHorizontalCommand");
				// Align top takes the highest top, 140+30 = 170, so End's centre drops to 140.
				// Distribute then places End halfway between the outer centres 80 and 320, at 200.
				Assert.Equal(new[] { "80,140 130x60", "320,140 130x60", "200,140 130x60" }, new[] { "Fix data", "Publish", "End" }.Select(s => Box(Node(h, s))));
				// Check data was outside the band, so it keeps its place and size.
				Assert.Equal("200,240 110x50", Box(Node(h, "Check data")));
			}
		}

		/// <summary>Picks a colour in a toolbar colour picker as the user does, and tells whether its icon took the colour.</summary>
		static bool Pick(Harness h, string sCommand, Color c)
		{
			Harness.Pump();
			PopupColorPickerTool pTool = (PopupColorPickerTool)h.Tool(sCommand);
			Ui.Run(() => pTool.SelectedColor = c);
			return Ui.Get(() =>
			{
				Bitmap b = (Bitmap)pTool.SharedProps.AppearancesSmall.Appearance.Image;
				// Scans every pixel for an exact ARGB match, so a single pixel of the picked
				// colour is enough.
				for (int x = 0; x < b.Width; x++)
					for (int y = 0; y < b.Height; y++)
						if (b.GetPixel(x, y).ToArgb() == c.ToArgb())
							return true;
				return false;
			});
		}

		[Fact]
		public void ColourPickers_RecolourTheSelectionAndTheButtonIcon()
		{
			using (Harness h = new Harness("Data edit"))
			{
				// Collects the labels of all edges; Single fails if no edge, or more than one,
				// carries a label named Passed.
				TSEdgeLabel pPassed = Ui.Get(() => h.Graph.selectedGraph.edgeList.Cast<TSEdge>().SelectMany(e => e.labelList.Cast<TSEdgeLabel>()).Single(l => l.name == "Passed"));
				Ui.Run(() => { G.View(h, 200, 200); G.Click(h, G.At(h, 200, 240)); });
				Assert.True(Pick(h, "FillColorPickerCommand", Color.Green));
				Ui.Run(() => G.Click(h, G.At(h, pPassed.x, pPassed.y)));
				Assert.True(Pick(h, "LineColorPickerCommand", Color.Blue));
				Assert.True(Pick(h, "TextColorPickerCommand", Color.Red));
				TSEShapeView v = (TSEShapeView)Node(h, "Check data").view;
				// Only the fill of Check data changed, so its border and name colours stay 0.
				Assert.Equal(new[] { ColorTranslator.ToWin32(Color.Green), 0, 0 }, new[] { v.backgroundColor, v.borderColor, v.nameColor });
				// Win32 colours are 0x00BBGGRR, so Blue is 0xFF0000 and Red is 0x0000FF. The line
				// colour sets both the edge and its arrowhead.
				Assert.Equal(new[] { 0xFF0000, 0xFF0000, 0x0000FF }, new[] { pPassed.ownerEdge.view.color, pPassed.ownerEdge.view.arrowHeadColor, pPassed.view.nameColor });
				h.Click("SaveWorkflowCommand");
				string sLayout = h.Db.ReadLayout(ESRI.ArcGIS.JTX.Utilities.Constants.JTX_TABLE_JOB_TYPE_BLOB, h.JobType.ID);
				// Green in that order is 0x008000 = 32768, and the step keeps its 110x50 size.
				Assert.Contains("Label=\"Check data\" Width=\"110\" Height=\"50\" Color=\"32768\"", sLayout);
				// 16711680 is the Blue line and 255 the Red label picked above.
				Assert.Contains("LineColor=\"16711680\" LabelColor=\"255\"", sLayout);
			}
		}

		[Fact]
		public void ZoomAndPan_FixedSteps_MarqueeAndContinuousZoomTools_FitToWindow_PanTool_ZoomToCurrentStep()
		{
			using (Harness h = new Harness("Committed job"))
			{
				Func<double> pZoom = () => Ui.Get(() => h.Graph.zoomLevel());
				Func<Point, Point> pGraphAt = p => Ui.Get(() => h.Graph.ClientToGraph(p));
				Point c = Ui.Get(() => new Point(h.Graph.ClientSize.Width / 2, h.Graph.ClientSize.Height / 2)), p = new Point(c.X + 80, c.Y - 60);
				double z = pZoom();
				h.Click("FixedZoomInCommand");
				h.Click("FixedZoomInCommand");
				// Each fixed zoom step scales by 1.25: two steps in give 1.5625, and one step out
				// leaves 1.25.
				Assert.Equal(z * 1.5625, pZoom(), 6);
				h.Click("FixedZoomOutCommand");
				Assert.Equal(z * 1.25, pZoom(), 6);

				h.Click("FitToWindowCommand");
				Assert.True(Ui.Get(() =>
				{
					ESRI.ArcGIS.JTX.TomSawyer.TSRect r = h.Graph.selectedGraph.getBoundingRect(true);
					Rectangle pView = h.Graph.ClientRectangle;
					// Both corners of the graph's bounding box must be on screen, and the box must
					// span more than half the view's width.
					return pView.Contains(G.At(h, r.left, r.top)) && pView.Contains(G.At(h, r.right, r.bottom)) && G.At(h, r.right, r.bottom).X - G.At(h, r.left, r.top).X > pView.Width / 2;
				}));

				h.Click("ZoomInTool");
				z = pZoom();
				Point g = pGraphAt(p);
				Ui.Run(() => G.Click(h, p));
				// One click of the zoom-in tool doubles the zoom and brings the clicked graph
				// point to the view's centre.
				Assert.Equal(z * 2, pZoom(), 6);
				Assert.Equal(g, pGraphAt(c));

				h.Click("ContinuousZoomTool");
				Ui.Run(() => G.Drag(h, p, new Point(p.X, p.Y - 100)));
				// Dragging 100 pixels up with the continuous tool doubles the zoom again, to 4
				// times the level before the click.
				Assert.Equal(z * 4, pZoom(), 6);
				// Choosing another tool releases the zoom-in tool's checked state.
				Assert.False(((StateButtonTool)h.Tool("ZoomInTool")).Checked);

				h.Click("PanTool");
				g = pGraphAt(c);
				Ui.Run(() => G.Drag(h, c, p));
				// Panning from c to p moves the graph point that was under c to p.
				Assert.Equal(g, pGraphAt(p));

				h.Click("ZoomToCurrentStepCommand");
				// The current step is centred at graph point (200,420), at zoom 2.
				Assert.Equal(new Point(200, 420), pGraphAt(c));
				Assert.Equal(2, pZoom());
			}
		}

		/// <summary>The PDFs the default printer (cups-pdf) has written, in the output folders it uses.</summary>
		static string[] Pdfs()
		{
			return new[] { Environment.GetEnvironmentVariable("HOME") + "/PDF", "/var/spool/cups-pdf/ANONYMOUS" }
				.Where(System.IO.Directory.Exists).SelectMany(d => System.IO.Directory.GetFiles(d, "*.pdf")).ToArray();
		}

		[Fact]
		public void Print_PageSetupThenThePrintDialog_OnlyOKLandsOnTheDefaultPrinter()
		{
			using (Harness h = new Harness("Data edit"))
			{
				string[] pBefore = Pdfs();
				// First Page Setup OK then Print Cancel, which must produce no file; then OK in
				// both dialogs.
				h.Click("PrintTool", Ui.Press(DialogResult.OK), Ui.Press(DialogResult.Cancel));
				h.Click("PrintTool", Ui.Press(DialogResult.OK), Ui.Press(DialogResult.OK));
				Assert.Equal(new[] { "Page Setup", "Print" }, Ui.Shown.Select(s => s.Split('\n')[0]));
				// Polls up to 100 times at 200 ms for a new PDF, then waits 2 s more so that a
				// late second file would also be counted.
				for (int i = 0; i < 100 && Pdfs().Except(pBefore).Count() == 0; i++)
					System.Threading.Thread.Sleep(200);
				System.Threading.Thread.Sleep(2000);
				Assert.Single(Pdfs().Except(pBefore));
			}
		}

		[Fact]
		public void SelectAndIdentifyTools_IdentifyOpensTheClickedStepsProperties_SelectOnlySelects()
		{
			using (Harness h = new Harness("Committed job"))
			{
				h.Click("IdentifyTool");
				// With the identify tool, clicking Check data at (200,240) opens its properties,
				// which are cancelled.
				Ui.Run(() => { G.View(h, 200, 200); G.Click(h, G.At(h, 200, 240)); }, Ui.Press(DialogResult.Cancel));
				Assert.Contains("Check data", Ui.Shown.Single());
				h.Click("SelectTool");
				Ui.Run(() => G.Click(h, G.At(h, 320, 140)));
				Assert.Empty(Ui.Shown);
				Assert.Equal(new[] { false, true }, new[] { Node(h, "Check data").selected, Node(h, "Publish").selected });
				Assert.Equal(new[] { false, true }, new[] { ((StateButtonTool)h.Tool("IdentifyTool")).Checked, ((StateButtonTool)h.Tool("SelectTool")).Checked });
				Assert.IsType<TSSelectTool>(h.Graph.toolManager.rootTool);
			}
		}

		/// <summary>Steps A (100,100) 40x20, B (200,300) 60x40 and C (170,160) 30x10 after each layout rule; graph y points up.</summary>
		[Theory]
		[InlineData("AlignStepsLeft", "100,100 110,300 95,160")]
		[InlineData("AlignStepsRight", "210,100 200,300 215,160")]
		[InlineData("AlignStepsBottom", "100,100 200,110 170,95")]
		[InlineData("AlignStepsCenterVertical", "155,100 155,300 155,160")]
		[InlineData("AlignStepsCenterHorizontal", "100,205 200,205 170,205")]
		[InlineData("DistributeStepsVertically", "100,100 200,300 170,200")]
		public void LayoutRules_AlignOnOuterEdgesAndDistributeBetweenOuterCentres(string sRule, string sExpected)
		{
			// Align left keeps the leftmost edge, A's 100-20 = 80, so B's centre becomes 80+30 =
			// 110 and C's 80+15 = 95. Centring uses the middle of the outer edges, (80+230)/2 =
			// 155.
			string s = Ui.Get(() =>
			{
				// A fresh graph control holding only the three test nodes; no harness diagram is
				// involved.
				ESRI.ArcGIS.JTX.AxTomSawyer.AxTSUnicodeGraphEditorControl c = new ESRI.ArcGIS.JTX.AxTomSawyer.AxTSUnicodeGraphEditorControl();
				foreach (int[] a in new[] { new[] { 100, 100, 40, 20 }, new[] { 200, 300, 60, 40 }, new[] { 170, 160, 30, 10 } })
				{
					TSAddNodeCmd pCmd = (TSAddNodeCmd)c.factory.newCommand("TSAddNodeCmd");
					pCmd.init(c.graph, a[0], a[1], false);
					c.graphManager.execute(pCmd);
					pCmd.createdNode.width = a[2];
					pCmd.createdNode.height = a[3];
				}
				// The layout rules are private static methods of LayoutTools, looked up by the
				// rule's name and handed the node list.
				typeof(subpanelWorkflow).Assembly.GetType("ESRI.ArcGIS.JTXUI.LayoutTools").GetMethod(sRule, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
					.Invoke(null, new object[] { c.graph.nodeList });
				return string.Join(" ", c.graph.nodeList.Cast<TSNode>().Select(n => n.x + "," + n.y));
			});
			Assert.Equal(sExpected, s);
		}
	}
}
