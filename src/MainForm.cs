/*
 * Shows health-insurance card data in a read-only Windows Forms window, fills it from a smart card
 * or from two web services, and prints it as a one-page summary. On card insert, the smart-card
 * manager callback starts job1worker, which reads four data blocks through docReadService. Its
 * completion fills the form and chains job4worker to verify the card, and card removal releases
 * the card and clears the form. The buttons start job2worker, which fetches the full record with a
 * certificate matched to the insurant number, or job3worker, which fetches only the validation
 * date. The button handlers and the card callback check isBusy before starting a job. State shared
 * across these steps is docReadService, readerName, printMessage, version and
 * carrierFamilyMemberSpecified, and printing reads back the text boxes rather than the card.
 */
using CardReader.Properties;
using nstwcsLib;
using SmartcardLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Windows.Forms;

namespace CardReader
{
	/// <summary>
	/// Only the UI thread touches controls: worker results arrive through ProgressChanged and
	/// RunWorkerCompleted, and the card callback marshals its work with Invoke.
	/// </summary>
	public class MainForm : Form
	{
		/// <summary>
		/// Win32 message code for system-menu commands; WndProc compares each incoming message
		/// against it to catch the About entry.
		/// </summary>
		public const int WM_SYSCOMMAND = 274;

		/// <summary>
		/// MF_SEPARATOR and MF_BYPOSITION are combined with | in setSystemMenu, so the position
		/// argument is read as a zero-based index and the item is drawn as a separator line.
		/// </summary>
		public const int MF_SEPARATOR = 2048;

		public const int MF_BYPOSITION = 1024;

		public const int MF_STRING = 0;

		public const int _SettingsSysMenuID = 1000;

		/// <summary>
		/// Command ID given to the inserted About entry. WndProc matches the WParam of
		/// WM_SYSCOMMAND against this value, so the two uses must stay equal.
		/// </summary>
		public const int _AboutSysMenuID = 1001;

		private IContainer components;

		private GroupBox groupBoxOpsti;

		private GroupBox groupBoxNosioc;

		private GroupBox groupBoxKartica;

		private GroupBox groupBoxOsiguranje;

		private GroupBox groupBoxObveznik;

		private Label labelIme;

		private TextBox textBoxIme;

		private TextBox textBoxImeJednogRoditeljaLatin;

		private TextBox textBoxImeJednogRoditelja;

		private Label labelImeJednogRoditelja;

		private TextBox textBoxImeLatin;

		private TextBox textBoxPrezimelatin;

		private TextBox textBoxPrezime;

		private Label labelPrezime;

		private TextBox textBoxJmbg;

		private Label labelJmbg;

		private TextBox textBoxLbo;

		private Label labelLbo;

		private Label labelUlica;

		private TextBox textBoxUlica;

		private Label labelMesto;

		private TextBox textBoxMesto;

		private Label labelDrzava;

		private TextBox textBoxOpstina;

		private TextBox textBoxJezik;

		private Label labelJezik;

		private Label label1;

		private TextBox textBoxPol;

		private TextBox textBoxDatumRodjenja;

		private Label labelDatumRodjenja;

		private TextBox textBoxPtt;

		private Label labelPtt;

		private Label labelBroj;

		private TextBox textBoxBroj;

		private Label labelStan;

		private TextBox textBoxStan;

		private Label labelUlaz;

		private TextBox textBoxUlaz;

		private TextBox textBoxOsnovOznaka;

		private Label labelOsnovOznaka;

		private TextBox textBoxOsnovOsiguranja;

		private Label labelOsnovosiguranja;

		private TextBox textBoxDatumPocetkaOsiguranja;

		private Label label2;

		private TextBox textBoxImeNosicaLatin;

		private TextBox textBoxImeNosioca;

		private Label label3;

		private TextBox textBoxSrodstvo;

		private Label labelSrodstvo;

		private TextBox textBoxClanPorodice;

		private Label labelClanPorodice;

		private TextBox textBoxPrezimeNosiocaLatin;

		private TextBox textBoxPrezimeNosioca;

		private Label label4;

		private TextBox textBoxJmbgNosioca;

		private Label label5;

		private TextBox textBoxLboNosica;

		private Label label6;

		private TextBox textBoxOverenaDo;

		private Label label8;

		private TextBox textBoxTrajnaOvera;

		private Label label7;

		private TextBox textBoxDatumVazenja;

		private Label labelDatumVazenjaKartice;

		private Label label9;

		private TextBox textBoxDelatnost;

		private Label label13;

		private TextBox textBoxPibJmbg;

		private Label label12;

		private TextBox textBoxRegistarskiBroj;

		private Label label11;

		private TextBox textBoxSediste;

		private Label label10;

		private TextBox textBoxNazivObveznika;

		private GroupBox groupBox1;

		private Button button2;

		private Label label14;

		private TextBox textBoxDrzava;

		private PrintDialog printDialog;

		private Button button1;

		private PrintDocument pd;

		private BackgroundWorker job2worker;

		private Button button3;

		private ToolTip toolTip;

		private BackgroundWorker job3worker;

		private ToolStripStatusLabel toolStripStatusLabel1;

		private StatusStrip statusStrip;

		private ToolStripStatusLabel connectionStatus;

		private ToolStripStatusLabel toolStripStatusCard;

		private ToolStripProgressBar toolStripProgressBar;

		private BackgroundWorker job1worker;

		private BackgroundWorker job4worker;

		private TextBox textBoxDatumIzdavanja;

		private Label labelDatumIzdavanjaKartice;

		/// <summary>
		/// Set by each read and reset by clear; pd_PrintPage prints the carrier section only while
		/// it is true.
		/// </summary>
		private bool carrierFamilyMemberSpecified;
		/// <summary>
		/// Recreated on each print click, and the previous instance is disposed first; pd_PrintPage
		/// uses it for both drawing and line height.
		/// </summary>
		private Font printFont;

		/// <summary>
		/// Null means there is nothing to print: clear and card removal set it to null, and
		/// buttonPrint_Click refuses to print then. A successful read sets it to empty or to the
		/// service note, and pd_PrintPage prints it below the data.
		/// </summary>
		private string printMessage;

		/// <summary>
		/// Starts as the assembly file version set in init and is replaced by a fixed tag when
		/// card, date or service data is shown; printed at the bottom right of the page.
		/// </summary>
		private string version;

		/// <summary>
		/// Created on the first card insert and kept for later cards; resetDocumentService replaces
		/// it with a fresh instance bound to readerName.
		/// </summary>
		private DocReadService docReadService;

		private SmartcardManager manager;

		/// <summary>
		/// Reader of the last inserted card, kept so that resetDocumentService can reopen the same
		/// reader after a service error.
		/// </summary>
		private string readerName;

		[DllImport("user32.dll")]
		private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

		[DllImport("user32.dll")]
		private static extern bool InsertMenu(IntPtr hMenu, int wPosition, int wFlags, int wIDNewItem, string lpNewItem);

		/// <summary>
		/// The card is released after the form's components are disposed, and only if a card
		/// service was ever created.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
			if (docReadService != null)
			{
				docReadService.ReleaseCard();
			}
		}

		/// <summary>
		/// Designer layout. Texts, sizes and positions come from the resource file, every data text
		/// box is read-only and skipped by Tab, and the three buttons and the Load event are wired
		/// here. The four workers are created here, but their handlers are attached later in init.
		/// The progress bar's Maximum of 5 matches the highest value any job reports.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CardReader.MainForm));
			groupBoxOpsti = new System.Windows.Forms.GroupBox();
			label14 = new System.Windows.Forms.Label();
			textBoxDrzava = new System.Windows.Forms.TextBox();
			labelStan = new System.Windows.Forms.Label();
			textBoxStan = new System.Windows.Forms.TextBox();
			labelUlaz = new System.Windows.Forms.Label();
			textBoxUlaz = new System.Windows.Forms.TextBox();
			textBoxBroj = new System.Windows.Forms.TextBox();
			labelBroj = new System.Windows.Forms.Label();
			textBoxPtt = new System.Windows.Forms.TextBox();
			labelPtt = new System.Windows.Forms.Label();
			labelUlica = new System.Windows.Forms.Label();
			textBoxUlica = new System.Windows.Forms.TextBox();
			labelMesto = new System.Windows.Forms.Label();
			textBoxMesto = new System.Windows.Forms.TextBox();
			labelDrzava = new System.Windows.Forms.Label();
			textBoxOpstina = new System.Windows.Forms.TextBox();
			textBoxJezik = new System.Windows.Forms.TextBox();
			labelJezik = new System.Windows.Forms.Label();
			label1 = new System.Windows.Forms.Label();
			textBoxPol = new System.Windows.Forms.TextBox();
			textBoxDatumRodjenja = new System.Windows.Forms.TextBox();
			labelDatumRodjenja = new System.Windows.Forms.Label();
			textBoxJmbg = new System.Windows.Forms.TextBox();
			labelJmbg = new System.Windows.Forms.Label();
			textBoxLbo = new System.Windows.Forms.TextBox();
			labelLbo = new System.Windows.Forms.Label();
			textBoxPrezimelatin = new System.Windows.Forms.TextBox();
			textBoxPrezime = new System.Windows.Forms.TextBox();
			labelPrezime = new System.Windows.Forms.Label();
			textBoxImeJednogRoditeljaLatin = new System.Windows.Forms.TextBox();
			textBoxImeJednogRoditelja = new System.Windows.Forms.TextBox();
			labelImeJednogRoditelja = new System.Windows.Forms.Label();
			textBoxImeLatin = new System.Windows.Forms.TextBox();
			textBoxIme = new System.Windows.Forms.TextBox();
			labelIme = new System.Windows.Forms.Label();
			groupBoxNosioc = new System.Windows.Forms.GroupBox();
			textBoxJmbgNosioca = new System.Windows.Forms.TextBox();
			label5 = new System.Windows.Forms.Label();
			textBoxPrezimeNosiocaLatin = new System.Windows.Forms.TextBox();
			textBoxLboNosica = new System.Windows.Forms.TextBox();
			textBoxPrezimeNosioca = new System.Windows.Forms.TextBox();
			label6 = new System.Windows.Forms.Label();
			label4 = new System.Windows.Forms.Label();
			textBoxImeNosicaLatin = new System.Windows.Forms.TextBox();
			textBoxImeNosioca = new System.Windows.Forms.TextBox();
			label3 = new System.Windows.Forms.Label();
			textBoxSrodstvo = new System.Windows.Forms.TextBox();
			labelSrodstvo = new System.Windows.Forms.Label();
			textBoxClanPorodice = new System.Windows.Forms.TextBox();
			labelClanPorodice = new System.Windows.Forms.Label();
			groupBoxKartica = new System.Windows.Forms.GroupBox();
			textBoxDatumIzdavanja = new System.Windows.Forms.TextBox();
			labelDatumIzdavanjaKartice = new System.Windows.Forms.Label();
			button3 = new System.Windows.Forms.Button();
			textBoxOverenaDo = new System.Windows.Forms.TextBox();
			label8 = new System.Windows.Forms.Label();
			textBoxTrajnaOvera = new System.Windows.Forms.TextBox();
			label7 = new System.Windows.Forms.Label();
			textBoxDatumVazenja = new System.Windows.Forms.TextBox();
			labelDatumVazenjaKartice = new System.Windows.Forms.Label();
			groupBoxOsiguranje = new System.Windows.Forms.GroupBox();
			textBoxDatumPocetkaOsiguranja = new System.Windows.Forms.TextBox();
			label2 = new System.Windows.Forms.Label();
			textBoxOsnovOznaka = new System.Windows.Forms.TextBox();
			labelOsnovOznaka = new System.Windows.Forms.Label();
			textBoxOsnovOsiguranja = new System.Windows.Forms.TextBox();
			labelOsnovosiguranja = new System.Windows.Forms.Label();
			groupBoxObveznik = new System.Windows.Forms.GroupBox();
			textBoxDelatnost = new System.Windows.Forms.TextBox();
			label13 = new System.Windows.Forms.Label();
			textBoxPibJmbg = new System.Windows.Forms.TextBox();
			label12 = new System.Windows.Forms.Label();
			textBoxRegistarskiBroj = new System.Windows.Forms.TextBox();
			label11 = new System.Windows.Forms.Label();
			textBoxSediste = new System.Windows.Forms.TextBox();
			label10 = new System.Windows.Forms.Label();
			textBoxNazivObveznika = new System.Windows.Forms.TextBox();
			label9 = new System.Windows.Forms.Label();
			groupBox1 = new System.Windows.Forms.GroupBox();
			button1 = new System.Windows.Forms.Button();
			button2 = new System.Windows.Forms.Button();
			printDialog = new System.Windows.Forms.PrintDialog();
			pd = new System.Drawing.Printing.PrintDocument();
			job2worker = new System.ComponentModel.BackgroundWorker();
			toolTip = new System.Windows.Forms.ToolTip(components);
			job3worker = new System.ComponentModel.BackgroundWorker();
			toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
			statusStrip = new System.Windows.Forms.StatusStrip();
			toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
			connectionStatus = new System.Windows.Forms.ToolStripStatusLabel();
			toolStripStatusCard = new System.Windows.Forms.ToolStripStatusLabel();
			job1worker = new System.ComponentModel.BackgroundWorker();
			job4worker = new System.ComponentModel.BackgroundWorker();
			groupBoxOpsti.SuspendLayout();
			groupBoxNosioc.SuspendLayout();
			groupBoxKartica.SuspendLayout();
			groupBoxOsiguranje.SuspendLayout();
			groupBoxObveznik.SuspendLayout();
			groupBox1.SuspendLayout();
			statusStrip.SuspendLayout();
			SuspendLayout();
			groupBoxOpsti.Controls.Add(label14);
			groupBoxOpsti.Controls.Add(textBoxDrzava);
			groupBoxOpsti.Controls.Add(labelStan);
			groupBoxOpsti.Controls.Add(textBoxStan);
			groupBoxOpsti.Controls.Add(labelUlaz);
			groupBoxOpsti.Controls.Add(textBoxUlaz);
			groupBoxOpsti.Controls.Add(textBoxBroj);
			groupBoxOpsti.Controls.Add(labelBroj);
			groupBoxOpsti.Controls.Add(textBoxPtt);
			groupBoxOpsti.Controls.Add(labelPtt);
			groupBoxOpsti.Controls.Add(labelUlica);
			groupBoxOpsti.Controls.Add(textBoxUlica);
			groupBoxOpsti.Controls.Add(labelMesto);
			groupBoxOpsti.Controls.Add(textBoxMesto);
			groupBoxOpsti.Controls.Add(labelDrzava);
			groupBoxOpsti.Controls.Add(textBoxOpstina);
			groupBoxOpsti.Controls.Add(textBoxJezik);
			groupBoxOpsti.Controls.Add(labelJezik);
			groupBoxOpsti.Controls.Add(label1);
			groupBoxOpsti.Controls.Add(textBoxPol);
			groupBoxOpsti.Controls.Add(textBoxDatumRodjenja);
			groupBoxOpsti.Controls.Add(labelDatumRodjenja);
			groupBoxOpsti.Controls.Add(textBoxJmbg);
			groupBoxOpsti.Controls.Add(labelJmbg);
			groupBoxOpsti.Controls.Add(textBoxLbo);
			groupBoxOpsti.Controls.Add(labelLbo);
			groupBoxOpsti.Controls.Add(textBoxPrezimelatin);
			groupBoxOpsti.Controls.Add(textBoxPrezime);
			groupBoxOpsti.Controls.Add(labelPrezime);
			groupBoxOpsti.Controls.Add(textBoxImeJednogRoditeljaLatin);
			groupBoxOpsti.Controls.Add(textBoxImeJednogRoditelja);
			groupBoxOpsti.Controls.Add(labelImeJednogRoditelja);
			groupBoxOpsti.Controls.Add(textBoxImeLatin);
			groupBoxOpsti.Controls.Add(textBoxIme);
			groupBoxOpsti.Controls.Add(labelIme);
			resources.ApplyResources(groupBoxOpsti, "groupBoxOpsti");
			groupBoxOpsti.Name = "groupBoxOpsti";
			groupBoxOpsti.TabStop = false;
			resources.ApplyResources(label14, "label14");
			label14.Name = "label14";
			resources.ApplyResources(textBoxDrzava, "textBoxDrzava");
			textBoxDrzava.Name = "textBoxDrzava";
			textBoxDrzava.ReadOnly = true;
			textBoxDrzava.TabStop = false;
			resources.ApplyResources(labelStan, "labelStan");
			labelStan.Name = "labelStan";
			resources.ApplyResources(textBoxStan, "textBoxStan");
			textBoxStan.Name = "textBoxStan";
			textBoxStan.ReadOnly = true;
			textBoxStan.TabStop = false;
			resources.ApplyResources(labelUlaz, "labelUlaz");
			labelUlaz.Name = "labelUlaz";
			resources.ApplyResources(textBoxUlaz, "textBoxUlaz");
			textBoxUlaz.Name = "textBoxUlaz";
			textBoxUlaz.ReadOnly = true;
			textBoxUlaz.TabStop = false;
			resources.ApplyResources(textBoxBroj, "textBoxBroj");
			textBoxBroj.Name = "textBoxBroj";
			textBoxBroj.ReadOnly = true;
			textBoxBroj.TabStop = false;
			resources.ApplyResources(labelBroj, "labelBroj");
			labelBroj.Name = "labelBroj";
			resources.ApplyResources(textBoxPtt, "textBoxPtt");
			textBoxPtt.Name = "textBoxPtt";
			textBoxPtt.ReadOnly = true;
			textBoxPtt.TabStop = false;
			resources.ApplyResources(labelPtt, "labelPtt");
			labelPtt.Name = "labelPtt";
			resources.ApplyResources(labelUlica, "labelUlica");
			labelUlica.Name = "labelUlica";
			resources.ApplyResources(textBoxUlica, "textBoxUlica");
			textBoxUlica.Name = "textBoxUlica";
			textBoxUlica.ReadOnly = true;
			textBoxUlica.TabStop = false;
			resources.ApplyResources(labelMesto, "labelMesto");
			labelMesto.Name = "labelMesto";
			resources.ApplyResources(textBoxMesto, "textBoxMesto");
			textBoxMesto.Name = "textBoxMesto";
			textBoxMesto.ReadOnly = true;
			textBoxMesto.TabStop = false;
			resources.ApplyResources(labelDrzava, "labelDrzava");
			labelDrzava.Name = "labelDrzava";
			resources.ApplyResources(textBoxOpstina, "textBoxOpstina");
			textBoxOpstina.Name = "textBoxOpstina";
			textBoxOpstina.ReadOnly = true;
			textBoxOpstina.TabStop = false;
			resources.ApplyResources(textBoxJezik, "textBoxJezik");
			textBoxJezik.Name = "textBoxJezik";
			textBoxJezik.ReadOnly = true;
			textBoxJezik.TabStop = false;
			resources.ApplyResources(labelJezik, "labelJezik");
			labelJezik.Name = "labelJezik";
			resources.ApplyResources(label1, "label1");
			label1.Name = "label1";
			resources.ApplyResources(textBoxPol, "textBoxPol");
			textBoxPol.Name = "textBoxPol";
			textBoxPol.ReadOnly = true;
			textBoxPol.TabStop = false;
			resources.ApplyResources(textBoxDatumRodjenja, "textBoxDatumRodjenja");
			textBoxDatumRodjenja.Name = "textBoxDatumRodjenja";
			textBoxDatumRodjenja.ReadOnly = true;
			textBoxDatumRodjenja.TabStop = false;
			resources.ApplyResources(labelDatumRodjenja, "labelDatumRodjenja");
			labelDatumRodjenja.Name = "labelDatumRodjenja";
			resources.ApplyResources(textBoxJmbg, "textBoxJmbg");
			textBoxJmbg.Name = "textBoxJmbg";
			textBoxJmbg.ReadOnly = true;
			textBoxJmbg.TabStop = false;
			resources.ApplyResources(labelJmbg, "labelJmbg");
			labelJmbg.Name = "labelJmbg";
			resources.ApplyResources(textBoxLbo, "textBoxLbo");
			textBoxLbo.Name = "textBoxLbo";
			textBoxLbo.ReadOnly = true;
			textBoxLbo.TabStop = false;
			resources.ApplyResources(labelLbo, "labelLbo");
			labelLbo.Name = "labelLbo";
			resources.ApplyResources(textBoxPrezimelatin, "textBoxPrezimelatin");
			textBoxPrezimelatin.Name = "textBoxPrezimelatin";
			textBoxPrezimelatin.ReadOnly = true;
			textBoxPrezimelatin.TabStop = false;
			resources.ApplyResources(textBoxPrezime, "textBoxPrezime");
			textBoxPrezime.Name = "textBoxPrezime";
			textBoxPrezime.ReadOnly = true;
			textBoxPrezime.TabStop = false;
			resources.ApplyResources(labelPrezime, "labelPrezime");
			labelPrezime.Name = "labelPrezime";
			resources.ApplyResources(textBoxImeJednogRoditeljaLatin, "textBoxImeJednogRoditeljaLatin");
			textBoxImeJednogRoditeljaLatin.Name = "textBoxImeJednogRoditeljaLatin";
			textBoxImeJednogRoditeljaLatin.ReadOnly = true;
			textBoxImeJednogRoditeljaLatin.TabStop = false;
			resources.ApplyResources(textBoxImeJednogRoditelja, "textBoxImeJednogRoditelja");
			textBoxImeJednogRoditelja.Name = "textBoxImeJednogRoditelja";
			textBoxImeJednogRoditelja.ReadOnly = true;
			textBoxImeJednogRoditelja.TabStop = false;
			resources.ApplyResources(labelImeJednogRoditelja, "labelImeJednogRoditelja");
			labelImeJednogRoditelja.Name = "labelImeJednogRoditelja";
			resources.ApplyResources(textBoxImeLatin, "textBoxImeLatin");
			textBoxImeLatin.Name = "textBoxImeLatin";
			textBoxImeLatin.ReadOnly = true;
			textBoxImeLatin.TabStop = false;
			resources.ApplyResources(textBoxIme, "textBoxIme");
			textBoxIme.Name = "textBoxIme";
			textBoxIme.ReadOnly = true;
			textBoxIme.TabStop = false;
			resources.ApplyResources(labelIme, "labelIme");
			labelIme.Name = "labelIme";
			groupBoxNosioc.Controls.Add(textBoxJmbgNosioca);
			groupBoxNosioc.Controls.Add(label5);
			groupBoxNosioc.Controls.Add(textBoxPrezimeNosiocaLatin);
			groupBoxNosioc.Controls.Add(textBoxLboNosica);
			groupBoxNosioc.Controls.Add(textBoxPrezimeNosioca);
			groupBoxNosioc.Controls.Add(label6);
			groupBoxNosioc.Controls.Add(label4);
			groupBoxNosioc.Controls.Add(textBoxImeNosicaLatin);
			groupBoxNosioc.Controls.Add(textBoxImeNosioca);
			groupBoxNosioc.Controls.Add(label3);
			groupBoxNosioc.Controls.Add(textBoxSrodstvo);
			groupBoxNosioc.Controls.Add(labelSrodstvo);
			groupBoxNosioc.Controls.Add(textBoxClanPorodice);
			groupBoxNosioc.Controls.Add(labelClanPorodice);
			resources.ApplyResources(groupBoxNosioc, "groupBoxNosioc");
			groupBoxNosioc.Name = "groupBoxNosioc";
			groupBoxNosioc.TabStop = false;
			resources.ApplyResources(textBoxJmbgNosioca, "textBoxJmbgNosioca");
			textBoxJmbgNosioca.Name = "textBoxJmbgNosioca";
			textBoxJmbgNosioca.ReadOnly = true;
			textBoxJmbgNosioca.TabStop = false;
			resources.ApplyResources(label5, "label5");
			label5.Name = "label5";
			resources.ApplyResources(textBoxPrezimeNosiocaLatin, "textBoxPrezimeNosiocaLatin");
			textBoxPrezimeNosiocaLatin.Name = "textBoxPrezimeNosiocaLatin";
			textBoxPrezimeNosiocaLatin.ReadOnly = true;
			textBoxPrezimeNosiocaLatin.TabStop = false;
			resources.ApplyResources(textBoxLboNosica, "textBoxLboNosica");
			textBoxLboNosica.Name = "textBoxLboNosica";
			textBoxLboNosica.ReadOnly = true;
			textBoxLboNosica.TabStop = false;
			resources.ApplyResources(textBoxPrezimeNosioca, "textBoxPrezimeNosioca");
			textBoxPrezimeNosioca.Name = "textBoxPrezimeNosioca";
			textBoxPrezimeNosioca.ReadOnly = true;
			textBoxPrezimeNosioca.TabStop = false;
			resources.ApplyResources(label6, "label6");
			label6.Name = "label6";
			resources.ApplyResources(label4, "label4");
			label4.Name = "label4";
			resources.ApplyResources(textBoxImeNosicaLatin, "textBoxImeNosicaLatin");
			textBoxImeNosicaLatin.Name = "textBoxImeNosicaLatin";
			textBoxImeNosicaLatin.ReadOnly = true;
			textBoxImeNosicaLatin.TabStop = false;
			resources.ApplyResources(textBoxImeNosioca, "textBoxImeNosioca");
			textBoxImeNosioca.Name = "textBoxImeNosioca";
			textBoxImeNosioca.ReadOnly = true;
			textBoxImeNosioca.TabStop = false;
			resources.ApplyResources(label3, "label3");
			label3.Name = "label3";
			resources.ApplyResources(textBoxSrodstvo, "textBoxSrodstvo");
			textBoxSrodstvo.Name = "textBoxSrodstvo";
			textBoxSrodstvo.ReadOnly = true;
			textBoxSrodstvo.TabStop = false;
			resources.ApplyResources(labelSrodstvo, "labelSrodstvo");
			labelSrodstvo.Name = "labelSrodstvo";
			resources.ApplyResources(textBoxClanPorodice, "textBoxClanPorodice");
			textBoxClanPorodice.Name = "textBoxClanPorodice";
			textBoxClanPorodice.ReadOnly = true;
			textBoxClanPorodice.TabStop = false;
			resources.ApplyResources(labelClanPorodice, "labelClanPorodice");
			labelClanPorodice.Name = "labelClanPorodice";
			groupBoxKartica.Controls.Add(textBoxDatumIzdavanja);
			groupBoxKartica.Controls.Add(labelDatumIzdavanjaKartice);
			groupBoxKartica.Controls.Add(button3);
			groupBoxKartica.Controls.Add(textBoxOverenaDo);
			groupBoxKartica.Controls.Add(label8);
			groupBoxKartica.Controls.Add(textBoxTrajnaOvera);
			groupBoxKartica.Controls.Add(label7);
			groupBoxKartica.Controls.Add(textBoxDatumVazenja);
			groupBoxKartica.Controls.Add(labelDatumVazenjaKartice);
			resources.ApplyResources(groupBoxKartica, "groupBoxKartica");
			groupBoxKartica.Name = "groupBoxKartica";
			groupBoxKartica.TabStop = false;
			resources.ApplyResources(textBoxDatumIzdavanja, "textBoxDatumIzdavanja");
			textBoxDatumIzdavanja.Name = "textBoxDatumIzdavanja";
			textBoxDatumIzdavanja.ReadOnly = true;
			textBoxDatumIzdavanja.TabStop = false;
			resources.ApplyResources(labelDatumIzdavanjaKartice, "labelDatumIzdavanjaKartice");
			labelDatumIzdavanjaKartice.Name = "labelDatumIzdavanjaKartice";
			resources.ApplyResources(button3, "button3");
			button3.Name = "button3";
			button3.UseVisualStyleBackColor = true;
			button3.Click += job3_run;
			button3.MouseHover += buttonRefreshWS_MouseHover;
			resources.ApplyResources(textBoxOverenaDo, "textBoxOverenaDo");
			textBoxOverenaDo.Name = "textBoxOverenaDo";
			textBoxOverenaDo.ReadOnly = true;
			textBoxOverenaDo.TabStop = false;
			resources.ApplyResources(label8, "label8");
			label8.Name = "label8";
			resources.ApplyResources(textBoxTrajnaOvera, "textBoxTrajnaOvera");
			textBoxTrajnaOvera.Name = "textBoxTrajnaOvera";
			textBoxTrajnaOvera.ReadOnly = true;
			textBoxTrajnaOvera.TabStop = false;
			resources.ApplyResources(label7, "label7");
			label7.Name = "label7";
			resources.ApplyResources(textBoxDatumVazenja, "textBoxDatumVazenja");
			textBoxDatumVazenja.Name = "textBoxDatumVazenja";
			textBoxDatumVazenja.ReadOnly = true;
			textBoxDatumVazenja.TabStop = false;
			resources.ApplyResources(labelDatumVazenjaKartice, "labelDatumVazenjaKartice");
			labelDatumVazenjaKartice.Name = "labelDatumVazenjaKartice";
			groupBoxOsiguranje.Controls.Add(textBoxDatumPocetkaOsiguranja);
			groupBoxOsiguranje.Controls.Add(label2);
			groupBoxOsiguranje.Controls.Add(textBoxOsnovOznaka);
			groupBoxOsiguranje.Controls.Add(labelOsnovOznaka);
			groupBoxOsiguranje.Controls.Add(textBoxOsnovOsiguranja);
			groupBoxOsiguranje.Controls.Add(labelOsnovosiguranja);
			resources.ApplyResources(groupBoxOsiguranje, "groupBoxOsiguranje");
			groupBoxOsiguranje.Name = "groupBoxOsiguranje";
			groupBoxOsiguranje.TabStop = false;
			resources.ApplyResources(textBoxDatumPocetkaOsiguranja, "textBoxDatumPocetkaOsiguranja");
			textBoxDatumPocetkaOsiguranja.Name = "textBoxDatumPocetkaOsiguranja";
			textBoxDatumPocetkaOsiguranja.ReadOnly = true;
			textBoxDatumPocetkaOsiguranja.TabStop = false;
			resources.ApplyResources(label2, "label2");
			label2.Name = "label2";
			resources.ApplyResources(textBoxOsnovOznaka, "textBoxOsnovOznaka");
			textBoxOsnovOznaka.Name = "textBoxOsnovOznaka";
			textBoxOsnovOznaka.ReadOnly = true;
			textBoxOsnovOznaka.TabStop = false;
			resources.ApplyResources(labelOsnovOznaka, "labelOsnovOznaka");
			labelOsnovOznaka.Name = "labelOsnovOznaka";
			resources.ApplyResources(textBoxOsnovOsiguranja, "textBoxOsnovOsiguranja");
			textBoxOsnovOsiguranja.Name = "textBoxOsnovOsiguranja";
			textBoxOsnovOsiguranja.ReadOnly = true;
			textBoxOsnovOsiguranja.TabStop = false;
			resources.ApplyResources(labelOsnovosiguranja, "labelOsnovosiguranja");
			labelOsnovosiguranja.Name = "labelOsnovosiguranja";
			groupBoxObveznik.Controls.Add(textBoxDelatnost);
			groupBoxObveznik.Controls.Add(label13);
			groupBoxObveznik.Controls.Add(textBoxPibJmbg);
			groupBoxObveznik.Controls.Add(label12);
			groupBoxObveznik.Controls.Add(textBoxRegistarskiBroj);
			groupBoxObveznik.Controls.Add(label11);
			groupBoxObveznik.Controls.Add(textBoxSediste);
			groupBoxObveznik.Controls.Add(label10);
			groupBoxObveznik.Controls.Add(textBoxNazivObveznika);
			groupBoxObveznik.Controls.Add(label9);
			resources.ApplyResources(groupBoxObveznik, "groupBoxObveznik");
			groupBoxObveznik.Name = "groupBoxObveznik";
			groupBoxObveznik.TabStop = false;
			resources.ApplyResources(textBoxDelatnost, "textBoxDelatnost");
			textBoxDelatnost.Name = "textBoxDelatnost";
			textBoxDelatnost.ReadOnly = true;
			textBoxDelatnost.TabStop = false;
			resources.ApplyResources(label13, "label13");
			label13.Name = "label13";
			resources.ApplyResources(textBoxPibJmbg, "textBoxPibJmbg");
			textBoxPibJmbg.Name = "textBoxPibJmbg";
			textBoxPibJmbg.ReadOnly = true;
			textBoxPibJmbg.TabStop = false;
			resources.ApplyResources(label12, "label12");
			label12.Name = "label12";
			resources.ApplyResources(textBoxRegistarskiBroj, "textBoxRegistarskiBroj");
			textBoxRegistarskiBroj.Name = "textBoxRegistarskiBroj";
			textBoxRegistarskiBroj.ReadOnly = true;
			textBoxRegistarskiBroj.TabStop = false;
			resources.ApplyResources(label11, "label11");
			label11.Name = "label11";
			resources.ApplyResources(textBoxSediste, "textBoxSediste");
			textBoxSediste.Name = "textBoxSediste";
			textBoxSediste.ReadOnly = true;
			textBoxSediste.TabStop = false;
			resources.ApplyResources(label10, "label10");
			label10.Name = "label10";
			resources.ApplyResources(textBoxNazivObveznika, "textBoxNazivObveznika");
			textBoxNazivObveznika.Name = "textBoxNazivObveznika";
			textBoxNazivObveznika.ReadOnly = true;
			textBoxNazivObveznika.TabStop = false;
			resources.ApplyResources(label9, "label9");
			label9.Name = "label9";
			groupBox1.Controls.Add(button1);
			groupBox1.Controls.Add(button2);
			resources.ApplyResources(groupBox1, "groupBox1");
			groupBox1.Name = "groupBox1";
			groupBox1.TabStop = false;
			resources.ApplyResources(button1, "button1");
			button1.Image = CardReader.Properties.Resources.sarfzo;
			button1.Name = "button1";
			button1.UseVisualStyleBackColor = true;
			button1.Click += job2_run;
			button1.MouseHover += button1_MouseHover;
			resources.ApplyResources(button2, "button2");
			button2.Image = CardReader.Properties.Resources.zastampu;
			button2.Name = "button2";
			button2.Tag = "";
			button2.UseVisualStyleBackColor = true;
			button2.Click += buttonPrint_Click;
			button2.MouseHover += buttonPrint_MouseHover;
			printDialog.UseEXDialog = true;
			toolStripStatusLabel1.Name = "toolStripStatusLabel1";
			resources.ApplyResources(toolStripStatusLabel1, "toolStripStatusLabel1");
			statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
			{
				toolStripProgressBar,
				toolStripStatusLabel1,
				connectionStatus,
				toolStripStatusCard
			});
			resources.ApplyResources(statusStrip, "statusStrip");
			statusStrip.Name = "statusStrip";
			resources.ApplyResources(toolStripProgressBar, "toolStripProgressBar");
			toolStripProgressBar.MarqueeAnimationSpeed = 1;
			toolStripProgressBar.Maximum = 5;
			toolStripProgressBar.Name = "toolStripProgressBar";
			toolStripProgressBar.Padding = new System.Windows.Forms.Padding(15, 5, 5, 5);
			toolStripProgressBar.Step = 1;
			connectionStatus.BackColor = System.Drawing.SystemColors.Control;
			connectionStatus.Name = "connectionStatus";
			resources.ApplyResources(connectionStatus, "connectionStatus");
			toolStripStatusCard.BackColor = System.Drawing.SystemColors.ButtonFace;
			toolStripStatusCard.Name = "toolStripStatusCard";
			resources.ApplyResources(toolStripStatusCard, "toolStripStatusCard");
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			BackColor = System.Drawing.Color.LightSteelBlue;
			base.Controls.Add(groupBoxObveznik);
			base.Controls.Add(statusStrip);
			base.Controls.Add(groupBox1);
			base.Controls.Add(groupBoxOsiguranje);
			base.Controls.Add(groupBoxKartica);
			base.Controls.Add(groupBoxNosioc);
			base.Controls.Add(groupBoxOpsti);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			HelpButton = true;
			MaximizeBox = false;
			base.Name = "MainForm";
			base.Load += new System.EventHandler(MainForm_Load);
			groupBoxOpsti.ResumeLayout(false);
			groupBoxOpsti.PerformLayout();
			groupBoxNosioc.ResumeLayout(false);
			groupBoxNosioc.PerformLayout();
			groupBoxKartica.ResumeLayout(false);
			groupBoxKartica.PerformLayout();
			groupBoxOsiguranje.ResumeLayout(false);
			groupBoxOsiguranje.PerformLayout();
			groupBoxObveznik.ResumeLayout(false);
			groupBoxObveznik.PerformLayout();
			groupBox1.ResumeLayout(false);
			statusStrip.ResumeLayout(false);
			statusStrip.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// Fills the form from the four card blocks read by job1. An optional field is shown only
		/// when its Specified flag is set; otherwise its box is emptied. Dates are written as
		/// day.month.year with a trailing dot. If personBlock is null the method returns at once,
		/// leaving the form, printMessage and version untouched.
		/// </summary>
		private void populateFormFromCard(CardData cd)
		{
			if (cd.personBlock == null)
			{
				return;
			}
			textBoxIme.Text = cd.personBlock.FirstName;
			textBoxImeLatin.Text = cd.personBlock.FirstNameLatin;
			textBoxImeJednogRoditelja.Text = (cd.vadminBlock.ParentNameSpecified ? cd.vadminBlock.ParentName : null);
			textBoxImeJednogRoditeljaLatin.Text = (cd.vadminBlock.ParentNameLatinSpecified ? cd.vadminBlock.ParentNameLatin : null);
			textBoxPrezime.Text = cd.personBlock.LastName;
			textBoxPrezimelatin.Text = cd.personBlock.LastNameLatin;
			textBoxLbo.Text = cd.personBlock.InsurantNumber;
			textBoxJmbg.Text = cd.vadminBlock.IDNumber;
			textBoxDatumRodjenja.Text = cd.personBlock.DateOfBirth.ToString("dd.MM.yyyy.");
			// Gender value 1 selects the first word and any other value selects the second. Below,
			// Permanent gives the second word for zero and the first word for any non-zero value.
			textBoxPol.Text = ((cd.vadminBlock.Gender != 1) ? "Женски" : "Мушки");
			textBoxJezik.Text = cd.documentBlock.PrintLanguage;
			textBoxDrzava.Text = cd.vadminBlock.Country;
			textBoxOpstina.Text = cd.vadminBlock.Municipality;
			textBoxMesto.Text = cd.vadminBlock.Place;
			textBoxPtt.Text = (cd.vadminBlock.PostNumberSpecified ? cd.vadminBlock.PostNumber : null);
			textBoxUlica.Text = cd.vadminBlock.Street;
			textBoxBroj.Text = cd.vadminBlock.Number;
			textBoxUlaz.Text = (cd.vadminBlock.EntranceSpecified ? cd.vadminBlock.Entrance : null);
			textBoxStan.Text = (cd.vadminBlock.ApartmentSpecified ? cd.vadminBlock.Apartment : null);
			// Stored so that printing can decide on the carrier section without reading the card
			// again.
			carrierFamilyMemberSpecified = cd.vadminBlock.CarrierFamilyMemberSpecified;
			textBoxDatumVazenja.Text = cd.documentBlock.DateOfExpiry.ToString("dd.MM.yyyy.");
			textBoxOverenaDo.Text = (cd.vpersoBlock.DateOfExpirySpecified ? cd.vpersoBlock.DateOfExpiry.ToString("dd.MM.yyyy.") : null);
			textBoxTrajnaOvera.Text = ((cd.vpersoBlock.Permanent != 0) ? "Да" : "Не");
			textBoxDatumIzdavanja.Text = cd.documentBlock.DateOfIssue.ToString("dd.MM.yyyy.");
			textBoxOsnovOsiguranja.Text = cd.vadminBlock.InsuranceBasisRZZO;
			textBoxOsnovOznaka.Text = cd.vadminBlock.InsuranceBasisRZZOCode;
			textBoxDatumPocetkaOsiguranja.Text = cd.vadminBlock.InsuredFrom.ToString("dd.MM.yyyy.");
			textBoxNazivObveznika.Text = cd.vadminBlock.TaxpayerName;
			textBoxSediste.Text = cd.vadminBlock.TaxpayerResidence;
			textBoxRegistarskiBroj.Text = cd.vadminBlock.RZZOUserRegistrationNumber;
			// Shows TaxpayerNumber when it is specified and otherwise falls back to
			// TaxpayerIdNumber, so this box always takes one of the two fields.
			textBoxPibJmbg.Text = (cd.vadminBlock.TaxpayerNumberSpecified ? cd.vadminBlock.TaxpayerNumber : cd.vadminBlock.TaxpayerIdNumber);
			textBoxDelatnost.Text = (cd.vadminBlock.TaxpayerActivityCodeSpecified ? cd.vadminBlock.TaxpayerActivityCode : null);
			textBoxClanPorodice.Text = (cd.vadminBlock.CarrierFamilyMemberSpecified ? "Да" : "Не");
			textBoxSrodstvo.Text = (cd.vadminBlock.CarrierRelationshipSpecified ? cd.vadminBlock.CarrierRelationship : null);
			textBoxImeNosioca.Text = (cd.vadminBlock.CarrierFirstNameSpecified ? cd.vadminBlock.CarrierFirstName : null);
			textBoxImeNosicaLatin.Text = (cd.vadminBlock.CarrierFirstNameLatinSpecified ? cd.vadminBlock.CarrierFirstNameLatin : null);
			textBoxPrezimeNosioca.Text = (cd.vadminBlock.CarrierLastNameSpecified ? cd.vadminBlock.CarrierLastName : null);
			textBoxPrezimeNosiocaLatin.Text = (cd.vadminBlock.CarrierLastNameLatinSpecified ? cd.vadminBlock.CarrierLastNameLatin : null);
			textBoxLboNosica.Text = (cd.vadminBlock.CarrierInsurantNumberSpecified ? cd.vadminBlock.CarrierInsurantNumber : null);
			textBoxJmbgNosioca.Text = (cd.vadminBlock.CarrierIdNumberSpecified ? cd.vadminBlock.CarrierIdNumber : null);
			// The tag and the empty printMessage mark the form as printable with no extra note.
			version = "L1.v2.0";
			printMessage = string.Empty;
		}

		/// <summary>
		/// Copies the service result into the same boxes the card path fills, taking every value as
		/// ready-made text. The carrier flag is derived by comparing the family-member text with
		/// the exact yes word the card path writes, so any other text turns the carrier section off
		/// in print.
		/// </summary>
		private void PopulateFormFromWs(kzows.insuranceResult ir)
		{
			textBoxIme.Text = ir.ime;
			textBoxImeLatin.Text = ir.imeLatin;
			textBoxImeJednogRoditelja.Text = ir.imeJednogRoditelja;
			textBoxImeJednogRoditeljaLatin.Text = ir.imeJednogRoditeljaLatin;
			textBoxPrezime.Text = ir.prezime;
			textBoxPrezimelatin.Text = ir.prezimeLatin;
			textBoxLbo.Text = ir.lbo;
			textBoxJmbg.Text = ir.jmbg;
			textBoxDatumRodjenja.Text = ir.datumRodjenja;
			textBoxPol.Text = ir.pol;
			textBoxJezik.Text = ir.jezik;
			textBoxDrzava.Text = ir.drzava;
			textBoxOpstina.Text = ir.opstina;
			textBoxMesto.Text = ir.mesto;
			textBoxPtt.Text = ir.ptt;
			textBoxUlica.Text = ir.ulica;
			textBoxBroj.Text = ir.broj;
			textBoxUlaz.Text = ir.ulaz;
			textBoxStan.Text = ir.stan;
			textBoxDatumVazenja.Text = ir.datumVazenjaKartice;
			textBoxOverenaDo.Text = ir.overenaDo;
			textBoxTrajnaOvera.Text = ir.trajno;
			textBoxDatumIzdavanja.Text = ir.datumIzdavanjaKartice;
			textBoxOsnovOsiguranja.Text = ir.osnovOsiguranja;
			textBoxOsnovOznaka.Text = ir.osnovOznaka;
			textBoxDatumPocetkaOsiguranja.Text = ir.datumPocetkaOsiguranja;
			textBoxNazivObveznika.Text = ir.naziv;
			textBoxSediste.Text = ir.sediste;
			textBoxRegistarskiBroj.Text = ir.registarskiBroj;
			textBoxPibJmbg.Text = ir.pib_jmbg;
			textBoxDelatnost.Text = ir.delatnostOznaka;
			textBoxClanPorodice.Text = ir.clanPorodice;
			textBoxSrodstvo.Text = ir.srodstvo;
			textBoxImeNosioca.Text = ir.imeNosioca;
			textBoxImeNosicaLatin.Text = ir.imeNosiocaLatin;
			textBoxPrezimeNosioca.Text = ir.prezimeNosioca;
			textBoxPrezimeNosiocaLatin.Text = ir.prezimeNosiocaLatin;
			textBoxLboNosica.Text = ir.lboNosioca;
			textBoxJmbgNosioca.Text = ir.jmbgNosioca;
			carrierFamilyMemberSpecified = ir.clanPorodice == "Да";
			// The note printed under the data ends with today's date, in the same day.month.year.
			// pattern used for card dates.
			string today = DateTime.Now.ToString("dd.MM.yyyy.");
			printMessage = "Подаци су приказани на основу стања РФЗО сервиса на дан " + today;
			version = "L3.v2.0";
		}

		/// <summary>
		/// Empties every field, drops the carrier flag, zeroes the progress bar and restores the
		/// insert-card prompt. printMessage becomes null, so printing is refused until a new read;
		/// the caller sets the button states.
		/// </summary>
		private void clear()
		{
			toolStripStatusCard.ForeColor = Color.Black;
			textBoxIme.Text = null;
			textBoxImeLatin.Text = null;
			textBoxImeJednogRoditelja.Text = null;
			textBoxImeJednogRoditeljaLatin.Text = null;
			textBoxPrezime.Text = null;
			textBoxPrezimelatin.Text = null;
			textBoxLbo.Text = null;
			textBoxJmbg.Text = null;
			textBoxDatumRodjenja.Text = null;
			textBoxPol.Text = null;
			textBoxJezik.Text = null;
			textBoxDrzava.Text = null;
			textBoxOpstina.Text = null;
			textBoxMesto.Text = null;
			textBoxPtt.Text = null;
			textBoxUlica.Text = null;
			textBoxBroj.Text = null;
			textBoxUlaz.Text = null;
			textBoxStan.Text = null;
			carrierFamilyMemberSpecified = false;
			textBoxDatumVazenja.Text = null;
			textBoxOverenaDo.Text = null;
			textBoxTrajnaOvera.Text = null;
			textBoxDatumIzdavanja.Text = null;
			textBoxOsnovOsiguranja.Text = null;
			textBoxOsnovOznaka.Text = null;
			textBoxDatumPocetkaOsiguranja.Text = null;
			textBoxNazivObveznika.Text = null;
			textBoxSediste.Text = null;
			textBoxRegistarskiBroj.Text = null;
			textBoxPibJmbg.Text = null;
			textBoxDelatnost.Text = null;
			textBoxClanPorodice.Text = null;
			textBoxSrodstvo.Text = null;
			textBoxImeNosioca.Text = null;
			textBoxImeNosicaLatin.Text = null;
			textBoxPrezimeNosioca.Text = null;
			textBoxPrezimeNosiocaLatin.Text = null;
			textBoxLboNosica.Text = null;
			textBoxJmbgNosioca.Text = null;
			toolStripProgressBar.Value = 0;
			setMessage("Убаците картицу здравственог осигурања у ваш читач картица.", Color.Black);
			printMessage = null;
		}

		/// <summary>
		/// Prints only when no job is running and some read has set printMessage. The dialog's
		/// Document is pd, so pd.Print uses the printer chosen there and raises pd_PrintPage;
		/// nothing is printed if the dialog is cancelled.
		/// </summary>
		private void buttonPrint_Click(object sender, EventArgs e)
		{
			if (!isBusy() && printMessage != null)
			{
				printDialog.AllowSomePages = false;
				printDialog.ShowHelp = false;
				if (printFont != null)
				{
					printFont.Dispose();
				}
				// pd_PrintPage also takes its line height from this font, so the font must exist
				// before Print is called.
				printFont = new Font("Verdana", 10f);
				pd.PrintPage += pd_PrintPage;
				printDialog.Document = pd;
				if (printDialog.ShowDialog() == DialogResult.OK)
				{
					pd.Print();
				}
			}
		}

		/// <summary>
		/// Wraps text into pieces of at most maxWordLength characters. Each cut is made at the last
		/// space at or before that index, and the space itself is dropped. Example with max 5: "ab
		/// cd ef" has length 8, and the last space at or before index 5 is at index 5. That gives
		/// "ab cd" and then "ef", which fits and ends the loop.
		/// </summary>
		public string[] SplitLongWords(string message, int maxWordLength)
		{
			List<string> list = new List<string>();
			while (message.Length > maxWordLength)
			{
				int space = message.LastIndexOf(' ', maxWordLength);
				list.Add(message.Substring(0, space));
				message = message.Substring(space + 1, message.Length - (space + 1));
			}
			list.Add(message);
			return list.ToArray();
		}

		/// <summary>
		/// Draws a value wrapped at 55 characters, one row per piece, and moves yPos down by yInc
		/// for every row except the last. A one-row value leaves yPos unchanged, so callers add
		/// yInc themselves before the next label, just as they do after DrawLine.
		/// </summary>
		private void DrawLongLine(float xPos, ref float yPos, float yInc, string line, PrintPageEventArgs ev, StringFormat sf)
		{
			string[] rows = SplitLongWords(line, 55);
			for (int i = 0; i < rows.Length; i++)
			{
				ev.Graphics.DrawString(rows[i], printFont, Brushes.Black, xPos, yPos, sf);
				yPos = ((i == rows.Length - 1) ? yPos : (yPos + yInc));
			}
		}

		/// <summary>
		/// Draws one line at the current yPos without moving it; the caller advances the cursor.
		/// </summary>
		private void DrawLine(float xPos, ref float yPos, float yInc, string line, PrintPageEventArgs ev, StringFormat sf)
		{
			ev.Graphics.DrawString(line, printFont, Brushes.Black, xPos, yPos, sf);
		}

		/// <summary>
		/// Lays out a single page from the current text boxes, not from the card. num is the x of
		/// the current text, num2 the running y and num3 the line step. Each row draws a label at
		/// labelX and its value 200 units to the right at the same y, and the next row adds num3
		/// first. HasMorePages is never set, so all content goes on one page.
		/// </summary>
		private void pd_PrintPage(object sender, PrintPageEventArgs ev)
		{
			string str = null;
			float num = 0f;
			float num2 = 50f;
			float num3 = 0f;
			// Labels start 50 units left of the margin, and rules start 10 further left. Example:
			// with MarginBounds.Left 100 and Top 100, labelX is 50, ruleX is 40, values sit at x
			// 250 and the first data row is at y 160.
			float labelX = ev.MarginBounds.Left - 50;
			float right = ev.MarginBounds.Right;
			float top = ev.MarginBounds.Top;
			float bottom = ev.MarginBounds.Bottom;
			float ruleX = labelX - 10f;
			// The header is drawn at fixed offsets above this starting y: the title at num2 - 95,
			// the rules at -70 and -25, and the first section heading at -40.
			num2 = 60f + top;
			// The line step is the font height on the printer's Graphics plus 2.5, so row spacing
			// follows printFont.
			num3 = printFont.GetHeight(ev.Graphics) + 2.5f;
			StringFormat format = new StringFormat();
			ev.Graphics.DrawString("ПРЕГЛЕД КАРТИЦЕ ЗДРАВСТВЕНОГ ОСИГУРАЊА (КЗО)", printFont, Brushes.Black, labelX + 250f, num2 - 95f, format);
			ev.Graphics.DrawString("__________________________________________________________________________________", printFont, Brushes.Black, ruleX, num2 - 70f, format);
			ev.Graphics.DrawString("Општи подаци о осигуранику", printFont, Brushes.Black, labelX, num2 - 40f, format);
			ev.Graphics.DrawString("__________________________________________________________________________________", printFont, Brushes.Black, ruleX, num2 - 25f, format);
			str = "Име:";
			num = labelX;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = textBoxIme.Text + " (" + textBoxImeLatin.Text + ")";
			num = labelX + 200f;
			DrawLongLine(num, ref num2, num3, str, ev, format);
			str = "Име једног родитеља:";
			num = labelX;
			num2 += num3;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = textBoxImeJednogRoditelja.Text + " (" + textBoxImeJednogRoditeljaLatin.Text + ")";
			num = labelX + 200f;
			DrawLongLine(num, ref num2, num3, str, ev, format);
			str = "Презиме:";
			num = labelX;
			num2 += num3;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = textBoxPrezime.Text + " (" + textBoxPrezimelatin.Text + ")";
			num = labelX + 200f;
			DrawLongLine(num, ref num2, num3, str, ev, format);
			str = "Датум рођења:";
			num = labelX;
			num2 += num3;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = textBoxDatumRodjenja.Text;
			num = labelX + 200f;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = "Место,општина и држава:";
			num = labelX;
			num2 += num3;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = textBoxMesto.Text + ", " + textBoxOpstina.Text + ", " + textBoxDrzava.Text;
			num = labelX + 200f;
			DrawLongLine(num, ref num2, num3, str, ev, format);
			str = "Улица:";
			num = labelX;
			num2 += num3;
			DrawLine(num, ref num2, num3, str, ev, format);
			// Number, entrance and apartment each add a labelled part only when their box is not
			// empty; the street and its trailing comma are always written.
			str = textBoxUlica.Text + ", " + ((textBoxBroj.Text != string.Empty) ? (" Број: " + textBoxBroj.Text) : "") + ((textBoxUlaz.Text != string.Empty) ? (" Улаз: " + textBoxUlaz.Text) : "") + ((textBoxStan.Text != string.Empty) ? (" Стан: " + textBoxStan.Text) : "");
			num = labelX + 200f;
			DrawLongLine(num, ref num2, num3, str, ev, format);
			str = "Пол:";
			num = labelX;
			num2 += num3;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = textBoxPol.Text;
			num = labelX + 200f;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = "Језик:";
			num = labelX;
			num2 += num3;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = textBoxJezik.Text;
			num = labelX + 200f;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = "ЛБО:";
			num = labelX;
			num2 += num3;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = textBoxLbo.Text;
			num = labelX + 200f;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = "ЈМБГ:";
			num = labelX;
			num2 += num3;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = textBoxJmbg.Text;
			num = labelX + 200f;
			DrawLine(num, ref num2, num3, str, ev, format);
			// The static DrawLine draws a rule, and num2 += num3 moves the cursor one step down
			// before it is drawn.
			DrawLine(ev.Graphics, printFont, ruleX, num2 += num3);
			str = "Подаци о картици здравственог осигурања";
			num = labelX;
			// Each section heading gets an extra 10 units of space below the rule above it.
			num2 += num3 + 10f;
			DrawLine(num, ref num2, num3, str, ev, format);
			DrawLine(ev.Graphics, printFont, ruleX, num2 += num3);
			str = "Датум издавања:";
			num = labelX;
			num2 += num3;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = textBoxDatumIzdavanja.Text;
			num = labelX + 200f;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = "Датум важења:";
			num = labelX;
			num2 += num3;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = textBoxDatumVazenja.Text;
			num = labelX + 200f;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = "Оверена до:";
			num = labelX;
			num2 += num3;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = textBoxOverenaDo.Text;
			num = labelX + 200f;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = "Трајно оверена:";
			num = labelX;
			num2 += num3;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = textBoxTrajnaOvera.Text;
			num = labelX + 200f;
			DrawLine(num, ref num2, num3, str, ev, format);
			DrawLine(ev.Graphics, printFont, ruleX, num2 += num3);
			// The carrier section is printed only when the flag from the last read is true;
			// otherwise the page goes straight to the insurance section.
			if (carrierFamilyMemberSpecified)
			{
				str = "Подаци о носиоцу осигурања";
				num = labelX;
				num2 += num3 + 10f;
				DrawLine(num, ref num2, num3, str, ev, format);
				DrawLine(ev.Graphics, printFont, ruleX, num2 += num3);
				str = "Име:";
				num = labelX;
				num2 += num3;
				DrawLine(num, ref num2, num3, str, ev, format);
				str = textBoxImeNosioca.Text + " (" + textBoxImeNosicaLatin.Text + ")";
				num = labelX + 200f;
				DrawLongLine(num, ref num2, num3, str, ev, format);
				str = "Презиме:";
				num = labelX;
				num2 += num3;
				DrawLine(num, ref num2, num3, str, ev, format);
				str = textBoxPrezimeNosioca.Text + " (" + textBoxPrezimeNosiocaLatin.Text + ")";
				num = labelX + 200f;
				DrawLongLine(num, ref num2, num3, str, ev, format);
				str = "ЛБО:";
				num = labelX;
				num2 += num3;
				DrawLine(num, ref num2, num3, str, ev, format);
				str = textBoxLboNosica.Text;
				num = labelX + 200f;
				DrawLine(num, ref num2, num3, str, ev, format);
				str = "ЈМБГ:";
				num = labelX;
				// Draws the label and the value directly with the same step, which lays them out
				// like the DrawLine pairs around them.
				ev.Graphics.DrawString(str, printFont, Brushes.Black, num, num2 += num3, format);
				str = textBoxJmbgNosioca.Text;
				num = labelX + 200f;
				ev.Graphics.DrawString(str, printFont, Brushes.Black, num, num2, format);
				str = "Члан породице:";
				num = labelX;
				num2 += num3;
				DrawLine(num, ref num2, num3, str, ev, format);
				str = textBoxClanPorodice.Text;
				num = labelX + 200f;
				DrawLine(num, ref num2, num3, str, ev, format);
				str = "Сродство:";
				num = labelX;
				num2 += num3;
				DrawLine(num, ref num2, num3, str, ev, format);
				str = textBoxSrodstvo.Text;
				num = labelX + 200f;
				DrawLine(num, ref num2, num3, str, ev, format);
				DrawLine(ev.Graphics, printFont, ruleX, num2 += num3);
			}
			str = "Подаци о осигурању";
			num = labelX;
			num2 += num3 + 10f;
			DrawLine(num, ref num2, num3, str, ev, format);
			DrawLine(ev.Graphics, printFont, ruleX, num2 += num3);
			str = "Основ осигурања:";
			num = labelX;
			num2 += num3;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = textBoxOsnovOznaka.Text;
			num = labelX + 200f;
			DrawLongLine(num, ref num2, num3, str, ev, format);
			str = "Датум почетка осигурања:";
			num = labelX;
			num2 += num3;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = textBoxDatumPocetkaOsiguranja.Text;
			num = labelX + 200f;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = "Опис:";
			num = labelX;
			num2 += num3;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = textBoxOsnovOsiguranja.Text;
			num = labelX + 200f;
			DrawLongLine(num, ref num2, num3, str, ev, format);
			DrawLine(ev.Graphics, printFont, ruleX, num2 += num3);
			str = "Подаци о обвезнику плаћања доприноса";
			num = labelX;
			num2 += num3 + 10f;
			DrawLine(num, ref num2, num3, str, ev, format);
			DrawLine(ev.Graphics, printFont, ruleX, num2 += num3);
			str = "Назив:";
			num = labelX;
			num2 += num3;
			DrawLine(num, ref num2, num3, str, ev, format);
			// Line breaks in the name are replaced with spaces, so that SplitLongWords can wrap it
			// as one string.
			str = ((textBoxNazivObveznika.Text != null) ? textBoxNazivObveznika.Text.Replace(Environment.NewLine, " ") : null);
			num = labelX + 200f;
			DrawLongLine(num, ref num2, num3, str, ev, format);
			str = "Седиште:";
			num = labelX;
			num2 += num3;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = textBoxSediste.Text;
			num = labelX + 200f;
			DrawLongLine(num, ref num2, num3, str, ev, format);
			str = "Регистарски број:";
			num = labelX;
			num2 += num3;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = textBoxRegistarskiBroj.Text;
			num = labelX + 200f;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = "ПИБ/ЈМБГ:";
			num = labelX;
			num2 += num3;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = textBoxPibJmbg.Text;
			num = labelX + 200f;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = "Делатност:";
			num = labelX;
			num2 += num3;
			DrawLine(num, ref num2, num3, str, ev, format);
			str = textBoxDelatnost.Text;
			num = labelX + 200f;
			DrawLine(num, ref num2, num3, str, ev, format);
			DrawLine(ev.Graphics, printFont, ruleX, num2 += num3);
			// printMessage is empty after a card or date read and holds the service note after a
			// service read.
			str = printMessage;
			num = labelX;
			ev.Graphics.DrawString(str, printFont, Brushes.Black, num, num2 += num3, format);
			// The logo is drawn at a fixed y of 20, above the margin, at 200 by 70 units.
			ev.Graphics.DrawImage(Resources.logo_, labelX, 20f, 200f, 70f);
			str = version;
			// The version tag is placed 15 units left of the right margin, on the bottom margin
			// line.
			num = right - 15f;
			ev.Graphics.DrawString(str, printFont, Brushes.Black, num, bottom, format);
		}

		/// <summary>
		/// Draws a fixed row of underscores as a horizontal rule starting at (xPos, yPos); it does
		/// not move any cursor.
		/// </summary>
		public static void DrawLine(Graphics g, Font printFont, float xPos, float yPos)
		{
			g.DrawString("_________________________________________________________________________________", printFont, Brushes.Black, xPos, yPos, new StringFormat());
		}

		public MainForm()
		{
			InitializeComponent();
		}

		private void oAplikacijiToolStripMenuItem_Click(object sender, EventArgs e)
		{
			new About().ShowDialog();
		}

		/// <summary>
		/// Starts the full service read unless another job is running. The status text is set here,
		/// and the worker's progress 0 then disables the buttons.
		/// </summary>
		private void job2_run(object sender, EventArgs e)
		{
			if (!isBusy())
			{
				initJobMessage("Читање података са РФЗО у току, молимо сачекајте...");
				job2worker.RunWorkerAsync();
			}
		}

		/// <summary>
		/// Uses the same gate as job2_run, for the date-of-expiry check.
		/// </summary>
		private void job3_run(object sender, EventArgs e)
		{
			if (!isBusy())
			{
				initJobMessage("Провера датума овере картице у току, молимо сачекајте...");
				job3worker.RunWorkerAsync();
			}
		}

		/// <summary>
		/// True while any of the four workers is running. The button handlers and the card callback
		/// check it before acting, so a new job does not start while one of them is still using
		/// docReadService.
		/// </summary>
		private bool isBusy()
		{
			return job1worker.IsBusy || job2worker.IsBusy || job3worker.IsBusy || job4worker.IsBusy;
		}

		/// <summary>
		/// The smartcard manager raises this callback, and the form is touched only through Invoke.
		/// Events that arrive while any worker is busy are dropped, so an insert or remove during a
		/// job is not acted on. A failed reader event is shown on the status line, and no exception
		/// escapes into the manager.
		/// </summary>
		private void SCardStateChanged(SmartcardState e, string readerName)
		{
			try
			{
				if(isBusy())
				{
					return;
				}

                switch (e)
				{
					case SmartcardState.kCardInserted:
						// Saved for resetDocumentService, which rebinds a new service instance to
						// this same reader.
						this.readerName = readerName;
						// The service object is created once and reused; each insert only binds it
						// to the reader with InitCard before the read starts.
						if (docReadService==null)
						{
							docReadService = new DocReadServiceClass();
						}
						docReadService.InitCard(readerName, 1);

						// Starting the worker on the UI thread makes its ProgressChanged and
						// RunWorkerCompleted handlers run on that thread as well.
						Invoke(new Action(() => 
						{ 
							job1worker.RunWorkerAsync(readerName); 
						}) );
						break;
					// On removal, the card is released first, and then the form is emptied and all
					// three buttons are disabled.
					case SmartcardState.kCardRemoved:
						if (docReadService != null)
						{
							docReadService.ReleaseCard();
						}

						Invoke(new Action(() => 
						{ 
							clear(); 
						}) );

						Invoke(new Action(() => 
						{ 
							enableButtons(false, false, false); 
						}) );

						printMessage = null;
						break;
				}
			}
			catch (Exception ex)
			{
				try
				{
					Invoke(new Action(() =>
					{
						setMessage("Грешка при читању картице. " + ex.Message, Color.Red);
					}));
				}
				catch (Exception)
				{
				}
			}
		}
		/// <summary>
		/// Reads the four card blocks in order: document, fixed person, variable person and
		/// variable admin. Progress 0 is the start signal, and 1, 2, 3 and 5 follow the reads, so
		/// the bar reaches its Maximum of 5 at the end. Any exception from a read ends the job and
		/// reaches job1Completed as e.Error.
		/// </summary>
		private void job1(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker backgroundWorker = sender as BackgroundWorker;
			backgroundWorker.ReportProgress(0);
			CardData result = default(CardData);
			result.documentBlock = docReadService.ReadZKDocumentData();
			backgroundWorker.ReportProgress(1, result);
			result.personBlock = docReadService.ReadZKFixedPersoData();
			backgroundWorker.ReportProgress(2, result);
			result.vpersoBlock = docReadService.ReadZKVariablePersoData();
			backgroundWorker.ReportProgress(3, result);
			result.vadminBlock = docReadService.ReadZKVariableAdminData();
			backgroundWorker.ReportProgress(5, result);
			e.Result = result;
		}

		/// <summary>
		/// Shared by job1, job2 and job3. A value of 0 disables the buttons and shows the reading
		/// message, and any positive value is written to the bar, so reported values must stay
		/// within 0 to 5.
		/// </summary>
		private void jobProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if (e.ProgressPercentage>0)
			{
				toolStripProgressBar.Value = e.ProgressPercentage;
				return;
			}
			enableButtons(false, false, false);
			initJobMessage("Читање података у току, молимо сачекајте...");
		}

		/// <summary>
		/// On error, the exception's HRESULT goes in the box title, and fullReset drops the card
		/// and clears the form. On success, the form is filled and job4worker starts the card
		/// check. The buttons stay disabled from job1's start signal until job4 finishes.
		/// </summary>
		private void job1Completed(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				int hRForException = Marshal.GetHRForException(e.Error);
				MessageBox.Show("Грешка при читању картице.\n" + e.Error.Message, "Грешка: " + Convert.ToString(hRForException), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				fullReset();
			}
			else
			{
				if(e.Cancelled)
				{
					return;
				}

                populateFormFromCard((CardData)e.Result);
				setMessage("Читање података завршено успешно.", Color.Green);
				job4worker.RunWorkerAsync();
			}
		}

		/// <summary>
		/// Reads the card ID and insurant number, picks the first certificate in the current user's
		/// personal store whose subject name matches the insurant number, and calls the service
		/// with the card ID. If no certificate matches, a CardException is thrown. COM errors and
		/// missing endpoints are wrapped with a readable message. The finally block always reports
		/// 5, closes the store and aborts the client, also after success.
		/// </summary>
		private void job2(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker backgroundWorker = sender as BackgroundWorker;
			backgroundWorker.ReportProgress(0);
			X509Store x509Store = null;
			kzows.KzoClient kzoClient = null;
			try
			{
				string cardId = docReadService.ReadZKDocumentData().CardID;
				string insurantNumber = docReadService.ReadZKFixedPersoData().InsurantNumber;
				x509Store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
				x509Store.Open(OpenFlags.ReadOnly);
				kzoClient = new kzows.KzoClient();
				X509Certificate2Collection certificates = x509Store.Certificates.Find(X509FindType.FindBySubjectName, insurantNumber, validOnly: false);
				if (certificates != null && certificates.Count > 0)
				{
					kzoClient.ClientCredentials.ClientCertificate.Certificate = certificates[0];
					e.Result = kzoClient.GetInsuranceData(cardId);
					return;
				}
				throw new CardException("Сертификат се не налази у складишту.");
			}
			catch (COMException ex)
			{
				throw new Exception("Није могуће прочитати картицу.", ex);
			}
			catch (EndpointNotFoundException ex)
			{
				throw new Exception("Сервис није доступан.", ex);
			}
			finally
			{
				backgroundWorker.ReportProgress(5);
				if (x509Store != null)
				{
					x509Store.Close();
				}
				if (kzoClient != null)
				{
					kzoClient.Abort();
				}
			}
		}

		/// <summary>
		/// On error, the HRESULT is shown and reset is called, which reopens the card but keeps the
		/// form. A non-null result fills the form, and the status is split at the first '|'.
		/// Example: "Red|text" shows "text" in red; a status without '|' is shown whole, because
		/// IndexOf gives -1 and the substring starts at 0.
		/// </summary>
		private void job2Completed(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				int hRForException = Marshal.GetHRForException(e.Error);
				MessageBox.Show("Грешка приликом читања података са РФЗО сервиса\n" + e.Error.Message, "Грешка: " + Convert.ToString(hRForException), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				reset();
				return;
			}
			if (e.Cancelled)
			{
				return;
			}
			kzows.insuranceResult insuranceResult = (kzows.insuranceResult)e.Result;
			if (insuranceResult != null)
			{
				PopulateFormFromWs(insuranceResult);
				Color color = insuranceResult.status.StartsWith("Red") ? Color.Red : Color.Green;
				string message = insuranceResult.status.Substring(insuranceResult.status.IndexOf("|") + 1);
				setMessage(message, color);
			}
			// Print and the service read are enabled and the date check is disabled, also when the
			// result was null.
			enableButtons(true, true, false);
		}

		/// <summary>
		/// Reads the card ID and insurant number and asks the date service for the expiry date; the
		/// using block disposes the client. The same two error types as in job2 are wrapped, and
		/// progress 5 is reported whatever happens.
		/// </summary>
		private void job3(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker backgroundWorker = sender as BackgroundWorker;
			backgroundWorker.ReportProgress(0);
			try
			{
				string cardId = docReadService.ReadZKDocumentData().CardID;
				string insurantNumber = docReadService.ReadZKFixedPersoData().InsurantNumber;
				using (doews.ServiceDOEClient serviceDOEClient = new doews.ServiceDOEClient())
				{
					e.Result = serviceDOEClient.GetDateOfExpiry(cardId, insurantNumber);
				}
			}
			catch (COMException inner)
			{
				throw new Exception("Није могуће прочитати картицу", inner);
			}
			catch (EndpointNotFoundException inner)
			{
				 throw new Exception("Сервис није доступан", inner);
			}
			finally
			{
				backgroundWorker.ReportProgress(5);
			}
		}

		/// <summary>
		/// Only the validation-date box changes, and the rest of the form keeps what the last read
		/// put there. The version tag and an empty printMessage then make the form printable, and
		/// all three buttons are enabled.
		/// </summary>
		private void job3Completed(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				int hRForException = Marshal.GetHRForException(e.Error);
				MessageBox.Show("Грешка приликом читања података са РФЗО\n\n" + e.Error.Message, "Грешка: " + Convert.ToString(hRForException), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				reset();
				return;
			}
			if (e.Cancelled)
			{
				return;
			}
			textBoxOverenaDo.Text = e.Result as string;
			version = "L2.v2.0";
			printMessage = string.Empty;
			setMessage("Читање датума овере успешно завршено.", Color.Green);
			enableButtons(true, true, true);
		}

		/// <summary>
		/// Checks the card's origin and then verifies the four blocks in the order job1 read them,
		/// reporting 0 to 5. Any failing check ends the job with e.Error, which job4Completed turns
		/// into a full reset.
		/// </summary>
		private void job4(object sender, DoWorkEventArgs e)
		{
			BackgroundWorker backgroundWorker = sender as BackgroundWorker;
			backgroundWorker.ReportProgress(0);
			docReadService.CheckCardOrigin();
			backgroundWorker.ReportProgress(1);
			docReadService.VerifyZKDocumentData();
			backgroundWorker.ReportProgress(2);
			docReadService.VerifyZKFixedPersoData();
			backgroundWorker.ReportProgress(3);
			docReadService.VerifyZKVariablePersoData();
			backgroundWorker.ReportProgress(4);
			docReadService.VerifyZKVariableAdminData();
			backgroundWorker.ReportProgress(5);
		}

		/// <summary>
		/// Works like jobProgressChanged but shows its own status text; job4 is the only job that
		/// reports 4.
		/// </summary>
		private void job4ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if(e.ProgressPercentage > 0 )
			{
				toolStripProgressBar.Value = e.ProgressPercentage;
				return;
			}
			enableButtons(false, false, false);
			initJobMessage("Провера картице у току, молимо сачекајте...");
		}

		/// <summary>
		/// Only a run with no error shows the valid-card message and enables all three buttons.
		/// </summary>
		private void job4Completed(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				int hRForException = Marshal.GetHRForException(e.Error);
				MessageBox.Show("Грешка приликом провере исправности картице\n\n" + e.Error.Message, "Грешка: " + Convert.ToString(hRForException), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				fullReset();
				return;
			}
			if (e.Cancelled)
			{
				return;
			}
			setMessage("Провера је завршена. Картица је валидна.", Color.Green);
			enableButtons(true, true, true);
		}

		/// <summary>
		/// Wires the four workers, of which only job1worker allows cancellation, and starts version
		/// as the file version of the running assembly. The smart-card manager is subscribed last,
		/// so a card event cannot start a worker before its DoWork handler is attached.
		/// </summary>
		private void init()
		{
			job1worker.WorkerReportsProgress = true;
			job1worker.WorkerSupportsCancellation = true;
			job1worker.DoWork += job1;
			job1worker.RunWorkerCompleted += job1Completed;
			job1worker.ProgressChanged += jobProgressChanged;
			job2worker.WorkerReportsProgress = true;
			job2worker.DoWork += job2;
			job2worker.RunWorkerCompleted += job2Completed;
			job2worker.ProgressChanged += jobProgressChanged;
			job3worker.WorkerReportsProgress = true;
			job3worker.DoWork += job3;
			job3worker.RunWorkerCompleted += job3Completed;
			job3worker.ProgressChanged += jobProgressChanged;
			job4worker.WorkerReportsProgress = true;
			job4worker.DoWork += job4;
			job4worker.RunWorkerCompleted += job4Completed;
			job4worker.ProgressChanged += job4ProgressChanged;
			Assembly executingAssembly = Assembly.GetExecutingAssembly();
			FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(executingAssembly.Location);
			version = versionInfo.FileVersion;
			manager = SmartcardManager.GetManager();
			manager.Changed += SCardStateChanged;
		}

		/// <summary>
		/// Puts the bar in block style at 0 and shows the message in black before a job starts.
		/// </summary>
		private void initJobMessage(string message)
		{
			 toolStripProgressBar.Style = ProgressBarStyle.Blocks;
			 toolStripProgressBar.MarqueeAnimationSpeed = 100;
			 toolStripProgressBar.Value = 0;
			 setMessage(message, Color.Black);
		}

		private void setMessage(string message, Color color)
		{
			toolStripStatusCard.ForeColor = color;
			toolStripStatusCard.Text = message;
		}

		/// <summary>
		/// Runs once the form is loaded: adds the About entry to the system menu, shows the
		/// insert-card prompt, then wires the workers and card events.
		/// </summary>
		private void MainForm_Load(object sender, EventArgs e)
		{
			setSystemMenu();
			setMessage("Убаците картицу здравственог осигурања у ваш читач картица.", Color.Black);
			init();
		}

		private void enableButtons(bool b1, bool b2, bool b3)
		{
			button1.Enabled = b1;
			button2.Enabled = b2;
			button3.Enabled = b3;
		}

		private void enableServicesButtons(bool b)
		{
			button1.Enabled = b;
			button3.Enabled = b;
		}

		private void enablePrint(bool b)
		{
			button2.Enabled = b;
		}

		/// <summary>
		/// Used after a failed card read or check. It releases the card, empties the status, bar
		/// and form, then calls the manager's resetSContext, and it does not change the buttons.
		/// </summary>
		private void fullReset()
		{
			docReadService.ReleaseCard();
			toolStripStatusCard.Text = null;
			toolStripProgressBar.Value = 0;
			toolStripProgressBar.Style = ProgressBarStyle.Blocks;
			clear();
			manager.resetSContext();
		}

		/// <summary>
		/// Used after a failed service call. The card service is recreated on the same reader, the
		/// status and bar are cleared, and all buttons are enabled again while the form keeps its
		/// data.
		/// </summary>
		private void reset()
		{
			resetDocumentService();
			toolStripStatusCard.Text = null;
			toolStripProgressBar.Value = 0;
			toolStripProgressBar.Style = ProgressBarStyle.Blocks;
			enableButtons(true, true, true);
		}

		/// <summary>
		/// Releases the current card, creates a new service instance bound to readerName, then
		/// forces a garbage collection.
		/// </summary>
		private void resetDocumentService()
		{
			docReadService.ReleaseCard();
			docReadService = new DocReadServiceClass();
			docReadService.InitCard(readerName, 1);
			GC.Collect();
		}

		private void setSystemMenu()
		{
			// With bRevert false, GetSystemMenu returns the window's own system menu, which can
			// then be changed.
			IntPtr systemMenu = GetSystemMenu(base.Handle, bRevert: false);
			// A separator at position 5 of the system menu, and the About entry directly below it.
			InsertMenu(systemMenu, 5, MF_BYPOSITION | MF_SEPARATOR, 0, string.Empty);
			InsertMenu(systemMenu, 6, MF_BYPOSITION, _AboutSysMenuID, "About...");
		}

		/// <summary>
		/// Shows the About dialog modally when its system-menu entry is chosen, and still passes
		/// every message on to the base handler.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_SYSCOMMAND && m.WParam.ToInt32() == _AboutSysMenuID)
			{
				new About().ShowDialog();
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// Each tooltip is shown for 3000 ms next to the hovered button.
		/// </summary>
		private void button1_MouseHover(object sender, EventArgs e)
		{
			toolTip.Show("Прочитај податке са РФЗО. За ову операцију је потребан унос PIN-a и веза ка интернету", button1, 3000);
		}

		private void buttonPrint_MouseHover(object sender, EventArgs e)
		{
			toolTip.Show("Штампај.", button2, 3000);
		}

		private void buttonRefreshWS_MouseHover(object sender, EventArgs e)
		{
			toolTip.Show("Освежите датум до када је оверена књижица актуелном вредношћу из РФЗО\nЗа ову операцију потребна је веза ка интернету.", button3, 3000);
		}
	}
}
