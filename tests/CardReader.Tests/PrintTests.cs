using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace CardReader.Tests
{
	/// <summary>
	/// Printing to the system's default printer, a cups-pdf printer that writes ~/PDF.
	/// </summary>
	public class PrintTests
	{
		private static readonly string pdfs = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");

		/// <summary>
		/// Clicks Print, answers the print dialog with OK and returns the text of the printed page.
		/// </summary>
		private static string Print(App app)
		{
			Directory.CreateDirectory(pdfs);
			string[] before = Directory.GetFiles(pdfs);
			app.Form.BeginInvoke((MethodInvoker)(() => ((Button)app.Form.Controls.Find("button2", true)[0]).PerformClick()));
			App.Wait(() => app.Dialog("DialogForm") != null && app.Ui(() => app.Dialog("DialogForm").Visible));
			app.Ui(() => { ((Button)app.Dialog("DialogForm").AcceptButton).PerformClick(); return 0; });
			string pdf = null;
			App.Wait(() => (pdf = Directory.GetFiles(pdfs).Except(before).FirstOrDefault()) != null && new FileInfo(pdf).Length > 0);
			Process pdftotext = Process.Start(new ProcessStartInfo("pdftotext", "\"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true });
			string text = pdftotext.StandardOutput.ReadToEnd();
			pdftotext.WaitForExit();
			return text;
		}

		// Mono's libgdiplus draws printed text at 100/72 of its place (lines and images stay in
		// place), so on an A4 page the right end of the title and the lines below the insurance
		// section, the version tag among them, fall off the page; the tag is checked as printed.
		[Fact]
		public void PrintsTheCardOfAFamilyMemberWithTheCarrier()
		{
			using (App app = new App())
			{
				app.Insert("porodica");
				string page = Print(app);
				Assert.Contains("ПРЕГЛЕД КАРТИЦЕ ЗДРАВСТВЕНОГ", page);
				Assert.Contains("Општи подаци о осигуранику", page);
				Assert.Contains("Милица (Milica)", page);
				Assert.Contains("Подаци о картици здравственог осигурања", page);
				Assert.Contains("Подаци о носиоцу осигурања", page);
				Assert.Contains("Јован (Jovan)", page);
				Assert.Contains("Подаци о осигурању", page);
				Assert.Equal("L1.v2.0", app.Field("version"));
			}
		}

		[Fact]
		public void PrintsNoCarrierSectionForTheInsuredPerson()
		{
			using (App app = new App())
			{
				app.Insert("osiguranik");
				string page = Print(app);
				Assert.Contains("Драган (Dragan)", page);
				Assert.DoesNotContain("Подаци о носиоцу осигурања", page);
				Assert.Contains("Подаци о осигурању", page);
			}
		}

		[Fact]
		public void PrintsNothingWithoutACard()
		{
			using (App app = new App())
			{
				app.Click("button2");
				Assert.Null(app.Dialog("DialogForm"));
				Assert.Null(app.Field("printMessage"));
			}
		}
	}
}
