using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.AxTomSawyer;
using ESRI.ArcGIS.JTX.TomSawyer;
using ESRI.ArcGIS.JTX.TomSawyer.ExtFactoryEx;
using ESRI.ArcGIS.JTX.Utilities;
using Infragistics.Win.UltraWinToolbars;
using WorkflowHost;

namespace ESRI.ArcGIS.JTXUI.Tests
{
	/// <summary>
	/// The host program's window on a fresh sample database, shown on the UI thread, with the
	/// panel it loads. Items: 0 the job being configured, 1 the committed job, 2 the unassigned job,
	/// 3 the job type, 4 the workflow, 5 jobs 1 and 2, 6 no job.
	/// </summary>
	public class Harness : IDisposable
	{
		/// <summary>The fill of a current step.</summary>
		internal static readonly int Gold = ColorTranslator.ToWin32(Color.Gold);

		public readonly List<object> Items = new List<object>();
		public JTXDatabase Db;
		public HostForm Host;

		public Harness(string sOpen = "")
		{
			Ui.Run(() =>
			{
				Db = SampleDatabase.Build(Items);
				Host = new HostForm(Db, Items);
				Host.Show();
				Host.Open(sOpen);
			});
			Pump();
		}

		public subpanelWorkflow Panel { get { return Host.Panel; } }
		public AxTSUnicodeGraphEditorControl Graph { get { return Panel.WorkflowControl; } }
		public JTXJob ConfiguringJob { get { return Job(0); } }
		public JTXJob CommittedJob { get { return Job(1); } }
		public JTXJobType JobType { get { return (JTXJobType)Items[3]; } }

		/// <summary>The job as the panel holds it (its own read of the database) while it shows it, else the host's item.</summary>
		JTXJob Job(int i)
		{
			IJTXJob pShown = Panel.CurrentJob;
			return pShown != null && pShown.ID == ((IJTXJob)Items[i]).ID ? (JTXJob)pShown : (JTXJob)Items[i];
		}

		internal static List<TSNode> Nodes(Harness h)
		{
			return Ui.Get(() => h.Graph.selectedGraph.nodeList.Cast<TSNode>().ToList());
		}

		internal static TSNode Node(Harness h, string sName)
		{
			return Nodes(h).Single(n => n.name == sName);
		}

		internal static TSNode Node(Harness h, int iStepID)
		{
			return Nodes(h).Single(n => (n.userObject as IJTXStep)?.StepID == iStepID);
		}

		internal static int Fill(TSNode n)
		{
			return ((TSEShapeView)n.view).backgroundColor;
		}

		/// <summary>The stored layout of the job being configured.</summary>
		internal static string Layout(Harness h)
		{
			return h.Db.ReadLayout(Constants.JTX_TABLE_JOB_BLOB, h.ConfiguringJob.ID);
		}

		/// <summary>Lets the UI thread run its timers (the toolbar refresh) for a while.</summary>
		public static void Pump(int iMilliseconds = 600)
		{
			DateTime pEnd = DateTime.Now.AddMilliseconds(iMilliseconds);
			while (DateTime.Now < pEnd)
			{
				Ui.Run(() => { });
				Thread.Sleep(20);
			}
		}

		/// <summary>The toolbar tool whose key is the command's name (the namespace is added).</summary>
		public ToolBase Tool(string sCommand)
		{
			return Ui.Get(() =>
			{
				foreach (Control c in Panel.Controls)
					if (c is UltraToolbarsDockArea)
					{
						ToolbarsCollection pBars = ((UltraToolbarsDockArea)c).ToolbarsManager.Toolbars;
						for (int i = 0; i < pBars.Count; i++)
							if (pBars[i].Tools["ESRI.ArcGIS.JTXUI.WorkflowCommands." + sCommand] != null)
								return pBars[i].Tools["ESRI.ArcGIS.JTXUI.WorkflowCommands." + sCommand];
					}
				return null;
			});
		}

		/// <summary>Clicks a toolbar tool as a user does, once the toolbar has refreshed.</summary>
		public void Click(string sCommand, params Action<Form>[] answers)
		{
			Pump();
			ToolBase pTool = Tool(sCommand);
			Ui.Run(() => pTool.PerformClick(), answers);
		}

		public void Dispose()
		{
			Ui.Run(() => Host.Dispose());
		}
	}
}
