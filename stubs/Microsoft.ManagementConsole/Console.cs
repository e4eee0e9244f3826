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
            DialogResult result = form.ShowDialog(Owner);
            // Mono leaves a closed dialog, and the message boxes it showed, owned by their owners.
            // Finalized together, one form's Dispose would lay out the other on the finalizer
            // thread with its fonts gone and end the process, so release them here.
            foreach (Form owned in form.OwnedForms)
                owned.Owner = null;
            form.Owner = null;
            return result;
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
