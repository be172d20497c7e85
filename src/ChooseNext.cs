/*
 * Builds a fixed-size modal dialog around a list box that the caller fills through OptionList
 * before showing it. OK stays disabled until a row is selected, and double-clicking a row acts as
 * pressing OK. After the dialog closes, the caller reads SelectedIndex.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ESRI.ArcGIS.JTXUI
{
	/// <summary>
	/// Lets the user pick one of several next steps. SelectedIndex is the chosen row after OK and
	/// -1 otherwise.
	/// </summary>
	public class ChooseNext : System.Windows.Forms.Form
	{
		private ListBox m_lstOptions;
		private Button button_okay;
		private Button button_cancel;

		public ChooseNext()
		{
			m_lstOptions = new ListBox();
			m_lstOptions.Location = new Point(12, 12);
			m_lstOptions.Size = new Size(300, 134);
			m_lstOptions.SelectedIndexChanged += new EventHandler(OptionList_SelectedIndexChanged);
			m_lstOptions.DoubleClick += new EventHandler(OptionList_DoubleClick);

			button_okay = new Button();
			button_okay.Text = "OK";
			button_okay.Location = new Point(156, 156);
			button_okay.Size = new Size(75, 23);
			// The button's DialogResult closes the dialog with OK without a click handler. Enter
			// reaches it through AcceptButton but does nothing while it is disabled.
			button_okay.DialogResult = DialogResult.OK;
			button_okay.Enabled = false;

			button_cancel = new Button();
			button_cancel.Text = "Cancel";
			button_cancel.Location = new Point(237, 156);
			button_cancel.Size = new Size(75, 23);
			button_cancel.DialogResult = DialogResult.Cancel;

			Controls.Add(m_lstOptions);
			Controls.Add(button_okay);
			Controls.Add(button_cancel);
			AcceptButton = button_okay;
			CancelButton = button_cancel;
			ClientSize = new Size(324, 191);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = Properties.Resources.ChooseNextStep;
		}

		/// <summary>
		/// Exposed so the caller can add the choices; the dialog itself never fills the list.
		/// </summary>
		public ListBox OptionList
		{
			get { return m_lstOptions; }
		}

		public int SelectedIndex
		{
			// Because DialogResult is checked, Cancel, Escape or the close box all give -1 even
			// when a row is highlighted.
			get { return (DialogResult == DialogResult.OK) ? m_lstOptions.SelectedIndex : -1; }
		}

		private void OptionList_SelectedIndexChanged(object sender, EventArgs e)
		{
			// A choice left empty keeps OK disabled.
			button_okay.Enabled = m_lstOptions.SelectedIndex >= 0;
		}

		private void OptionList_DoubleClick(object sender, EventArgs e)
		{
			// PerformClick has no effect on a disabled button, so this check matches the OK rule.
			// With a row selected, the dialog closes with OK.
			if (m_lstOptions.SelectedIndex >= 0)
				button_okay.PerformClick();
		}
	}
}
