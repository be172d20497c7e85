using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.AxTomSawyer;
using Infragistics.Win.UltraWinToolbars;
using WorkflowHost;

namespace ESRI.ArcGIS.JTXUI.Tests
{
	/// <summary>
	/// The host program's window on a fresh sample database, shown on the UI thread, with the
	/// panel it loads. Items: 0 the job being configured, 1 the committed job, 2 the job type.
	/// </summary>
	public class Harness : IDisposable
	{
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
		public JTXJob ConfiguringJob { get { return (JTXJob)Items[0]; } }
		public JTXJob CommittedJob { get { return (JTXJob)Items[1]; } }
		public JTXJobType JobType { get { return (JTXJobType)Items[2]; } }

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
