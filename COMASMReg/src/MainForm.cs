/*
 * Builds a window with Install and Uninstall buttons above a read-only, scrolling output box, and
 * PrintText adds one line to that box per call. Both button handlers call the cr field, which must
 * be set before either button is clicked. Install runs UnRegisterAll and then RegisterAll, while
 * Uninstall runs only UnRegisterAll.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace COMASMReg
{
    /// <summary>
    /// The install dialog of the /t switch. Program hands it the registrar, whose events it has
    /// already routed to PrintText.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// This field is set by the caller after construction. A click before that throws
        /// NullReferenceException, because neither handler checks it.
        /// </summary>
        public COMASMRegister cr;

        private Button btnInstall;
        private Button btnUninstall;
        private TextBox txtOutput;

        public MainForm()
        {
            btnInstall = new Button();
            btnInstall.Text = "Install";
            btnInstall.Location = new Point(12, 12);
            btnInstall.Click += new EventHandler(btnInstall_Click);

            btnUninstall = new Button();
            btnUninstall.Text = "Uninstall";
            btnUninstall.Location = new Point(93, 12);
            btnUninstall.Click += new EventHandler(btnUninstall_Click);

            txtOutput = new TextBox();
            txtOutput.Multiline = true;
            txtOutput.ReadOnly = true;
            txtOutput.ScrollBars = ScrollBars.Vertical;
            txtOutput.Location = new Point(12, 41);
            txtOutput.Size = new Size(460, 308);
            // Anchored on all four sides, the box grows and shrinks with the window, while the
            // buttons keep their place at the top left.
            txtOutput.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            ClientSize = new Size(484, 361);
            Controls.Add(btnInstall);
            Controls.Add(btnUninstall);
            Controls.Add(txtOutput);
            Text = "COMASMReg";
        }

        public void PrintText(string Value)
        {
            // The newline after each value puts each call on its own line, and the tool-dialog
            // test reads those lines back from the box.
            txtOutput.AppendText(Value + Environment.NewLine);
        }

        private void btnInstall_Click(object sender, EventArgs e)
        {
            // Unregistering first puts the unregistration steps ahead of the registration steps in
            // the output, which is the order the tool-dialog test expects.
            cr.UnRegisterAll();
            cr.RegisterAll();
        }

        private void btnUninstall_Click(object sender, EventArgs e)
        {
            cr.UnRegisterAll();
        }
    }
}
