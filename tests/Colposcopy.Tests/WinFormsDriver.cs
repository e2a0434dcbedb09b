using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Colposcopy.Tests
{
	/// <summary>
	/// What the window tests share: the program's private members, clicks as a user's, and the
	/// windows a job opens answered in turn.
	/// </summary>
	static class WinFormsDriver
	{
		internal const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
		static int s_seq;

		/// <summary>A name no other test run has used.</summary>
		internal static string Tag(string prefix)
		{
			return prefix + DateTime.Now.ToString("HHmmss") + System.Threading.Interlocked.Increment(ref s_seq);
		}

		internal static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, Any).GetValue(o);
		}

		internal static void Set(object o, string name, object value)
		{
			o.GetType().GetField(name, Any).SetValue(o, value);
		}

		internal static object Call(object o, string name, params object[] args)
		{
			return o.GetType().GetMethod(name, Any).Invoke(o, args);
		}

		internal static T Find<T>(Form f, string name) where T : Control
		{
			return (T)f.Controls.Find(name, true)[0];
		}

		/// <summary>Fires the control's or menu item's Click, as a user's click does.</summary>
		internal static void Click(object item)
		{
			Type t = item is ToolStripItem ? typeof(ToolStripItem) : typeof(Control);
			t.GetMethod("OnClick", Any).Invoke(item, new object[] { EventArgs.Empty });
		}

		/// <summary>The message of a message box (Mono's MessageBoxForm) or the title of a window.</summary>
		internal static string Text(Form f)
		{
			FieldInfo text = f.GetType().GetField("msgbox_text", Any);
			return text != null ? (string)text.GetValue(f) : f.Text;
		}

		internal static (string, Action<Form>) Box(DialogResult answer, List<string> seen)
		{
			return ("MessageBoxForm", f => { seen.Add(Text(f)); f.DialogResult = answer; });
		}

		/// <summary>
		/// Runs action while a timer takes the steps in turn, each on the top visible window once that is of
		/// the step's kind. A failed step or a hang (60 s) closes the windows and fails the test.
		/// </summary>
		internal static void Drive(Action action, params (string kind, Action<Form> act)[] steps)
		{
			var queue = new Queue<(string kind, Action<Form> act)>(steps);
			Exception failed = null;
			DateTime end = DateTime.Now.AddSeconds(60);
			var timer = new Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.GetType().Name != "FormMediaPlay");
				if (top == null) return;
				if (failed != null || DateTime.Now > end)
				{
					failed = failed ?? new TimeoutException("waiting for " + (queue.Count > 0 ? queue.Peek().kind : "the window to close") + ", top " + top.GetType().Name + " " + Text(top));
					top.DialogResult = DialogResult.Cancel;
					top.Close();
					return;
				}
				if (queue.Count == 0 || top.GetType().Name != queue.Peek().kind) return;
				var step = queue.Dequeue();
				// posted, so a step that opens a modal window does not hold the timer
				top.BeginInvoke((Action)(() => { try { step.act(top); } catch (Exception ex) { failed = ex; } }));
			};
			timer.Start();
			try { action(); }
			finally { timer.Dispose(); }
			if (failed != null) throw failed;
			Assert.Empty(queue);
		}

		/// <summary>A small picture of one colour, as PNG bytes.</summary>
		internal static byte[] Png(Color color)
		{
			using (var bmp = new Bitmap(32, 24))
			using (var ms = new MemoryStream())
			{
				using (Graphics g = Graphics.FromImage(bmp)) g.Clear(color);
				bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
				return ms.ToArray();
			}
		}
	}
}
