using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CardReader.Tests
{
	/// <summary>
	/// The program as a user runs it: Program.Main, with a card reader of its own.
	/// </summary>
	public sealed class App : IDisposable
	{
		public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));

		private static readonly string readers = Path.Combine(Path.GetTempPath(), "cardreader-tests");

		private static int count;

		private readonly string card;

		/// <summary>
		/// The runs of Program.Main, one after another on one UI thread: Mono's WinForms posts the
		/// workers' events to the first UI thread of the process.
		/// </summary>
		private static readonly BlockingCollection<Action> runs = new BlockingCollection<Action>();

		public readonly MainForm Form;

		private readonly ManualResetEvent closed = new ManualResetEvent(false);

		static App()
		{
			if (Directory.Exists(readers))
			{
				Directory.Delete(readers, true);
			}
			Thread thread = new Thread(() =>
			{
				foreach (Action run in runs.GetConsumingEnumerable())
				{
					run();
				}
			});
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
		}

		public App()
		{
			// Each run has a reader of its own, so that no card is left in it from another run.
			card = Path.Combine(readers, "reader" + ++count, "card.xml");
			Directory.CreateDirectory(Path.GetDirectoryName(card));
			Environment.SetEnvironmentVariable("SMARTCARD_READERS", readers);
			runs.Add(() =>
			{
				typeof(MainForm).Assembly.EntryPoint.Invoke(null, null);
				closed.Set();
			});
			Wait(() => Application.OpenForms.OfType<MainForm>().Any());
			Form = Application.OpenForms.OfType<MainForm>().First();
			// The card reader is watched once Load has run init().
			Wait(() => Form.IsHandleCreated && Field("manager") != null);
		}

		public string Status => Ui(() => ((StatusStrip)Form.Controls["statusStrip"]).Items["toolStripStatusCard"].Text);

		public Color StatusColor => Ui(() => ((StatusStrip)Form.Controls["statusStrip"]).Items["toolStripStatusCard"].ForeColor);

		public object Field(string name) => Ui(() => typeof(MainForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form));

		public string Text(string name) => Ui(() => Form.Controls.Find(name, true)[0].Text);

		public bool Enabled(string name) => Ui(() => Form.Controls.Find(name, true)[0].Enabled);

		public void Click(string name) => Ui(() => { ((Button)Form.Controls.Find(name, true)[0]).PerformClick(); return 0; });

		public T Ui<T>(Func<T> get) => (T)Form.Invoke(get);

		/// <summary>
		/// Puts a sample card of stubs/cards into the reader and waits until the program has read
		/// and checked it.
		/// </summary>
		public void Insert(string sample)
		{
			File.Copy(Path.Combine(Root, "stubs/cards", sample + ".xml"), card, true);
			Wait(() => Status.StartsWith("Провера је завршена") || Dialog() != null);
		}

		public void Remove()
		{
			File.Delete(card);
			Wait(() => Text("textBoxIme") == "" && !Enabled("button2"));
		}

		/// <summary>
		/// The open dialog of the given type (a message box, About or the print dialog), or null.
		/// </summary>
		public Form Dialog(string type = "MessageBoxForm") => Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.GetType().Name == type));

		/// <summary>
		/// Waits for a message box, closes it and returns its text.
		/// </summary>
		public string Message()
		{
			Wait(() => Dialog() != null && Ui(() => Dialog().Visible));
			Form box = Dialog();
			string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
			Ui(() => { box.Close(); return 0; });
			Wait(() => Dialog() == null);
			return text;
		}

		public static void Wait(Func<bool> condition)
		{
			for (int i = 0; !condition(); i++)
			{
				Assert.True(i < 300, "timed out");
				Thread.Sleep(100);
			}
		}

		public void Dispose()
		{
			Ui(() =>
			{
				foreach (Form form in Application.OpenForms.Cast<Form>().Reverse().ToList())
				{
					form.Close();
				}
				return 0;
			});
			closed.WaitOne(10000);
			Directory.Delete(Path.GetDirectoryName(card), true);
		}
	}
}
