/*
 * Builds a small fixed-size dialog in code: a prompt label, a masked text box and two buttons
 * whose DialogResult closes a modal showing of the form.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ArchivePreviewHandlerLib
{
    /// <summary>
    /// Asks for a password: OK (Enter) gives DialogResult.OK, Cancel (Esc) DialogResult.Cancel.
    /// </summary>
    public class PasswordForm : Form
    {
        private readonly TextBox _passwordBox = new() { Location = new Point(12, 36), Width = 260, UseSystemPasswordChar = true };

        public PasswordForm(string title, string prompt)
        {
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new Point(116, 68) };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(197, 68) };
            this.Text = title;
            this.ClientSize = new Size(284, 103);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MinimizeBox = this.MaximizeBox = this.ShowInTaskbar = false;
            this.AcceptButton = ok;
            this.CancelButton = cancel;
            this.Controls.AddRange(new Control[] { new Label { Text = prompt, Location = new Point(12, 12), AutoSize = true }, this._passwordBox, ok, cancel });
        }

        /// <summary>
        /// The box keeps its text whichever button closed the dialog, so this value alone does not
        /// tell OK from Cancel.
        /// </summary>
        public string Password => this._passwordBox.Text;
    }
}
