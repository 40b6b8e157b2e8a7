/*
 * Checks the window the program opens at start, and checks that the system menu's About entry
 * opens the About dialog with the assembly's name and version.
 */
using System;
using System.Reflection;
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
				// The system menu's About entry sends WM_SYSCOMMAND with its ID to the window.
				IAsyncResult call = app.Form.BeginInvoke((MethodInvoker)(() => typeof(MainForm).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(app.Form, new object[] { Message.Create(app.Form.Handle, MainForm.WM_SYSCOMMAND, (IntPtr)MainForm._AboutSysMenuID, IntPtr.Zero) })));
				// WndProc runs through BeginInvoke because the About dialog is modal and blocks
				// that call until OK is clicked; EndInvoke below then waits for the call to
				// return.
				App.Wait(() => app.Dialog("About") != null && app.Ui(() => app.Dialog("About").Visible));
				Form about = app.Dialog("About");
				Assert.Equal("CardReader\nВерзија 2.0.0.0", app.Ui(() => about.Controls["labelName"].Text));
				app.Ui(() => { ((Button)about.Controls["buttonOk"]).PerformClick(); return 0; });
				app.Form.EndInvoke(call);
			}
		}
	}
}
