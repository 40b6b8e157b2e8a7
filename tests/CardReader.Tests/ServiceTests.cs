/*
 * Tests the two fund-service buttons against the server that the test command starts. button1
 * replaces the card data with the fund's insurance data, and button3 fetches only the validation
 * date. Errors come as message boxes, after which the buttons are enabled again. The version field
 * reads L3 after fund data and L2 after a validation date.
 */
using System.Diagnostics;
using System.Drawing;
using System.IO;
using Xunit;

namespace CardReader.Tests
{
	/// <summary>
	/// The fund's services, answered by the stand-in that the test command starts (stubs/rfzo).
	/// </summary>
	public class ServiceTests
	{
		[Fact]
		public void FundDataReplacesTheCardData()
		{
			using (App app = new App())
			{
				app.Insert("osiguranik");
				app.Click("button1");
				App.Wait(() => app.Text("textBoxUlica") == "Кнеза Милоша");
				Assert.Equal("Овера осигурања је истекла 30.09.2026.", app.Status);
				Assert.Equal(Color.Red, app.StatusColor);
				Assert.Equal("L3.v2.0", app.Field("version"));
				Assert.StartsWith("Подаци су приказани на основу стања РФЗО сервиса на дан ", (string)app.Field("printMessage"));
			}
		}

		[Fact]
		public void FundDataNeedsTheCertificateOfTheCard()
		{
			using (App app = new App())
			{
				app.Insert("neregistrovana");
				app.Click("button1");
				Assert.Equal("Грешка приликом читања података са РФЗО сервиса\nСертификат се не налази у складишту.", app.Message());
				// Waiting for the button to be enabled again marks the end of the failed call; the
				// card data read earlier stays shown.
				App.Wait(() => app.Enabled("button1"));
				Assert.Equal("Ана", app.Text("textBoxIme"));
			}
		}

		[Fact]
		public void FundDataWithTheServiceDown()
		{
			using (App app = new App())
			{
				app.Insert("porodica");
				// The server's process ID comes from its pid file, and killing the process makes
				// the click meet no service; the finally block restarts the server with start.sh
				// so that later tests find it running.
				Process server = Process.GetProcessById(int.Parse(File.ReadAllText(Path.Combine(App.Root, "stubs/rfzo/certs/server.pid"))));
				server.Kill();
				server.WaitForExit();
				try
				{
					app.Click("button1");
					Assert.Equal("Грешка приликом читања података са РФЗО сервиса\nСервис није доступан.", app.Message());
					App.Wait(() => app.Enabled("button1"));
				}
				finally
				{
					Process.Start("bash", Path.Combine(App.Root, "stubs/rfzo/start.sh")).WaitForExit();
				}
			}
		}

		[Fact]
		public void ValidationDateFromTheFund()
		{
			using (App app = new App())
			{
				app.Insert("porodica");
				app.Click("button3");
				App.Wait(() => app.Status == "Читање датума овере успешно завршено.");
				Assert.Equal("31.12.2035.", app.Text("textBoxOverenaDo"));
				Assert.Equal("Милица", app.Text("textBoxIme"));
				Assert.Equal("L2.v2.0", app.Field("version"));
			}
		}

		[Fact]
		public void ValidationDateOfACardThatTheFundDoesNotHold()
		{
			using (App app = new App())
			{
				app.Insert("neregistrovana");
				app.Click("button3");
				Assert.StartsWith("Грешка приликом читања података са РФЗО\n\nКартица 00012345603 са ЛБО 10234567803 није у регистру", app.Message());
				App.Wait(() => app.Enabled("button1") && app.Enabled("button3"));
				Assert.True(string.IsNullOrEmpty(app.Status));
			}
		}
	}
}
