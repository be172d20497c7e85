using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace ESRI.ArcGIS.JTXUI.Tests
{
	/// <summary>
	/// Runs test code on one WinForms thread and answers the modal dialogs and message boxes it
	/// opens, in order, from a queue of answers; an unexpected dialog is cancelled and recorded.
	/// </summary>
	public static class Ui
	{
		static Form s_pInvoker;
		static readonly Queue<Action<Form>> s_pAnswers = new Queue<Action<Form>>();
		static readonly HashSet<Form> s_pSeen = new HashSet<Form>();
		/// <summary>Caption and text of every modal form shown during the last Run.</summary>
		public static readonly List<string> Shown = new List<string>();

		static void Start()
		{
			if (s_pInvoker != null)
				return;
			ManualResetEvent pReady = new ManualResetEvent(false);
			Thread pThread = new Thread(() =>
			{
				s_pInvoker = new Form();
				IntPtr h = s_pInvoker.Handle;
				System.Windows.Forms.Timer pTimer = new System.Windows.Forms.Timer();
				pTimer.Interval = 50;
				pTimer.Tick += (s, e) => AnswerOpenDialogs();
				pTimer.Start();
				pReady.Set();
				Application.Run();
			});
			pThread.SetApartmentState(ApartmentState.STA);
			pThread.IsBackground = true;
			pThread.Start();
			pReady.WaitOne();
		}

		/// <summary>Runs pAction on the UI thread; each modal form it opens gets the next answer.</summary>
		public static void Run(Action pAction, params Action<Form>[] answers)
		{
			Exception pError = null;
			lock (s_pAnswers)
				Start();
			s_pInvoker.Invoke((MethodInvoker)delegate
			{
				Shown.Clear();
				s_pAnswers.Clear();
				foreach (Action<Form> a in answers)
					s_pAnswers.Enqueue(a);
				try { pAction(); }
				catch (Exception ex) { pError = ex; }
				Application.DoEvents();
			});
			if (pError != null)
				throw new TargetInvocationException(pError);
		}

		public static T Get<T>(Func<T> pFunc)
		{
			T result = default(T);
			Run(() => result = pFunc());
			return result;
		}

		/// <summary>An answer that closes the dialog with the given result (Yes, No, OK, Cancel).</summary>
		public static Action<Form> Press(DialogResult eResult)
		{
			return f => f.DialogResult = eResult;
		}

		/// <summary>Texts of a form: its caption, a message box's message and every control's text.</summary>
		public static string TextOf(Control c)
		{
			string s = c.Text;
			FieldInfo pMsg = c.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
			if (pMsg != null)
				s += "\n" + pMsg.GetValue(c);
			foreach (Control child in c.Controls)
				s += "\n" + TextOf(child);
			return s;
		}

		static void AnswerOpenDialogs()
		{
			List<Form> pModal = new List<Form>();
			foreach (Form f in Application.OpenForms)
				if (f.Modal && f.Visible && !s_pSeen.Contains(f))
					pModal.Add(f);
			foreach (Form f in pModal)
			{
				s_pSeen.Add(f);
				Shown.Add(TextOf(f));
				if (s_pAnswers.Count > 0)
					s_pAnswers.Dequeue()(f);
				else
					f.DialogResult = DialogResult.Cancel;
			}
		}
	}
}
