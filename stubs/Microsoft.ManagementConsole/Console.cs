// Stand-in for the management console SDK's Advanced namespace: the console's dialogs, shown over
// the console window when there is one.
using System.Windows.Forms;

namespace Microsoft.ManagementConsole.Advanced
{
    public sealed class Console
    {
        internal Console()
        {
        }

        // The window that dialogs are shown over; null when no console window is open.
        internal static IWin32Window Owner;

        public DialogResult ShowDialog(Form form)
        {
            return form.ShowDialog(Owner);
        }

        public DialogResult ShowDialog(MessageBoxParameters parameters)
        {
            return MessageBox.Show(Owner, parameters.Text, parameters.Caption, parameters.Buttons, parameters.Icon, parameters.DefaultButton);
        }
    }

    public sealed class MessageBoxParameters
    {
        public string Caption { get; set; }
        public string Text { get; set; }
        public MessageBoxButtons Buttons { get; set; }
        public MessageBoxIcon Icon { get; set; }
        public MessageBoxDefaultButton DefaultButton { get; set; }
    }
}
