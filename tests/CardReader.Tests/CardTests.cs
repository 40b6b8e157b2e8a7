/*
 * Drives the running program through App with sample card images from stubs/cards. It checks what
 * the form shows once a card is read and checked, what happens to a card that fails the check or
 * can't be read, and that closing the window releases the card. Each test owns an App, whose
 * Dispose closes the forms and deletes that test's reader.
 */
using System.Runtime.InteropServices;
using nstwcsLib;
using Xunit;

namespace CardReader.Tests
{
	public class CardTests
	{
		[Fact]
		public void InsertedCardIsReadCheckedAndShown()
		{
			using (App app = new App())
			{
				app.Insert("porodica");
				Assert.Equal("Провера је завршена. Картица је валидна.", app.Status);
				Assert.Equal("Милица", app.Text("textBoxIme"));
				Assert.Equal("Petrović", app.Text("textBoxPrezimelatin"));
				Assert.Equal("10234567801", app.Text("textBoxLbo"));
				Assert.Equal("09.05.2012.", app.Text("textBoxDatumRodjenja"));
				Assert.Equal("Женски", app.Text("textBoxPol"));
				Assert.Equal("30.06.2026.", app.Text("textBoxOverenaDo"));
				Assert.Equal("100234567", app.Text("textBoxPibJmbg"));
				Assert.Equal("Да", app.Text("textBoxClanPorodice"));
				Assert.Equal("Јован", app.Text("textBoxImeNosioca"));
				Assert.Equal("10234567800", app.Text("textBoxLboNosica"));
				Assert.True(app.Enabled("button1") && app.Enabled("button2") && app.Enabled("button3"));
			}
		}

		[Fact]
		public void OptionalFieldsLeftOutAreEmptyAndRemovedCardClearsTheForm()
		{
			using (App app = new App())
			{
				app.Insert("osiguranik");
				Assert.Equal("Мушки", app.Text("textBoxPol"));
				Assert.Equal("", app.Text("textBoxImeJednogRoditelja"));
				Assert.Equal("", app.Text("textBoxUlaz"));
				Assert.Equal("", app.Text("textBoxOverenaDo"));
				Assert.Equal("2108975710018", app.Text("textBoxPibJmbg"));
				Assert.Equal("Не", app.Text("textBoxClanPorodice"));
				Assert.Equal("", app.Text("textBoxImeNosioca"));
				app.Remove();
				Assert.Equal("", app.Text("textBoxLbo"));
				Assert.False(app.Enabled("button1") || app.Enabled("button3"));
				Assert.Equal("Убаците картицу здравственог осигурања у ваш читач картица.", app.Status);
			}
		}

		[Fact]
		public void CardChangedAfterIssueFailsTheCheckAndIsCleared()
		{
			using (App app = new App())
			{
				app.Insert("izmenjena");
				Assert.StartsWith("Грешка приликом провере исправности картице", app.Message());
				// The wait gives the program time to clear the form after the message box is
				// closed; App.Wait fails after 300 tries 100 ms apart.
				App.Wait(() => app.Text("textBoxIme") == "");
				Assert.Equal("", app.Text("textBoxLbo"));
			}
		}

		[Fact]
		public void UnreadableCardShowsTheReadError()
		{
			using (App app = new App())
			{
				app.Insert("necitljiva");
				Assert.StartsWith("Грешка при читању картице.", app.Message());
				App.Wait(() => app.Status.StartsWith("Убаците"));
				Assert.Equal("", app.Text("textBoxIme"));
			}
		}

		[Fact]
		public void ClosingTheWindowReleasesTheCard()
		{
			DocReadService service;
			using (App app = new App())
			{
				app.Insert("porodica");
				// Field reads MainForm's private service field on the UI thread, so the test keeps
				// a handle after the window is gone.
				service = (DocReadService)app.Field("docReadService");
			}
			// Once Dispose has closed the window, reading through the kept service throws
			// COMException, which shows that the form released the card on closing.
			Assert.Throws<COMException>(() => service.ReadZKDocumentData());
		}
	}
}
