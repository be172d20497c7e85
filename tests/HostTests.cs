using System.Collections.Generic;
using ESRI.ArcGIS.JTX;
using ESRI.ArcGIS.JTX.TomSawyer;
using WorkflowHost;
using Xunit;

namespace ESRI.ArcGIS.JTXUI.Tests
{
	public class HostTests
	{
		[Fact]
		public void PanelShowsAnEmptyJobTypeInAHostWindow()
		{
			List<object> pItems = new List<object>();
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
			Assert.Equal(0, Ui.Get(() => pHost.Panel.WorkflowControl.selectedGraph.nodeList.length));
			Ui.Run(() => pHost.Dispose());
		}
	}
}
