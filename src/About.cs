/*
 * Builds a fixed-size dialog in code that shows the running assembly's name and version above an
 * OK button, which closes the dialog with DialogResult.OK and also answers the Enter key.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace CardReader
{
	/// <summary>
	/// Shows the program's name and version.
	/// </summary>
	public class About : Form
	{
		public About()
		{
			AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();
			Label labelName = new Label();
			labelName.Name = "labelName";
			// Name and version sit on two lines of one label, and the About test compares this
			// exact text.
			labelName.Text = assemblyName.Name + "\nВерзија " + assemblyName.Version;
			labelName.SetBounds(12, 12, 260, 40);
			Button buttonOk = new Button();
			buttonOk.Name = "buttonOk";
			buttonOk.Text = "У реду";
			buttonOk.DialogResult = DialogResult.OK;
			buttonOk.SetBounds(197, 60, 75, 25);
			Controls.Add(labelName);
			Controls.Add(buttonOk);
			AcceptButton = buttonOk;
			ClientSize = new Size(284, 97);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "О програму";
		}
	}
}
