using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace CardReader.Tests
{
	public class MainFormTests
	{
		[Fact]
		public void StartShowsTheWindowAskingForACard()
		{
			using (App app = new App())
			{
				Assert.Equal("Убаците картицу здравственог осигурања у ваш читач картица.", app.Status);
				Assert.Equal("Картица здравственог осигурања", app.Ui(() => app.Form.Text));
			}
		}

		[Fact]
		public void SystemMenuAboutEntryOpensAbout()
		{
			using (App app = new App())
			{
				System.IAsyncResult call = app.Form.BeginInvoke((MethodInvoker)(() => typeof(MainForm).GetMethod("WndProc", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
					.Invoke(app.Form, new object[] { Message.Create(app.Form.Handle, 274, (System.IntPtr)1001, System.IntPtr.Zero) })));
				App.Wait(() => app.Dialog("About") != null && app.Ui(() => app.Dialog("About").Visible));
				Form about = app.Dialog("About");
				Assert.Contains("CardReader", app.Ui(() => about.Controls["labelName"].Text));
				app.Ui(() => { ((Button)about.Controls["buttonOk"]).PerformClick(); return 0; });
				app.Form.EndInvoke(call);
			}
		}
	}
}
