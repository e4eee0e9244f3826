/*
 * Routes message boxes through the console held in a shared static property, so every dialog is
 * shown by that console's ShowDialog and not directly by Windows Forms. Each Show overload fills
 * in defaults for the arguments it omits and passes everything to one builder that also sets a
 * fixed caption.
 */
using System;
using System.Windows.Forms;
using Microsoft.ManagementConsole.Advanced;

namespace ContactManager
{
    /// <summary>
    /// Shows message boxes through the snap-in console.
    /// </summary>
    internal static class CM
    {
        /// <summary>
        /// Shared by all callers and must be assigned before the first Show, because every overload
        /// calls ShowDialog on it with no null check.
        /// </summary>
        private static Microsoft.ManagementConsole.Advanced.Console _myConsole;

        public static Microsoft.ManagementConsole.Advanced.Console Console
        {
            get { return _myConsole; }
            set { _myConsole = value; }
        }

        /// <summary>
        /// Defaults are an information icon, a single OK button and the first button as default.
        /// </summary>
        public static DialogResult Show(string text)
        {
            return Console.ShowDialog(Create(text, MessageBoxIcon.Information, MessageBoxButtons.OK, MessageBoxDefaultButton.Button1));
        }

        public static DialogResult Show(string text, MessageBoxIcon icon)
        {
            return Console.ShowDialog(Create(text, icon, MessageBoxButtons.OK, MessageBoxDefaultButton.Button1));
        }

        public static DialogResult Show(string text, MessageBoxIcon icon, MessageBoxButtons buttons)
        {
            return Console.ShowDialog(Create(text, icon, buttons, MessageBoxDefaultButton.Button1));
        }

        public static DialogResult Show(string text, MessageBoxIcon icon, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            return Console.ShowDialog(Create(text, icon, buttons, defaultButton));
        }

        private static MessageBoxParameters Create(string text, MessageBoxIcon icon, MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
        {
            MessageBoxParameters parameters = new MessageBoxParameters();
            parameters.Caption = "OCS Contact Manager";
            parameters.Buttons = buttons;
            parameters.DefaultButton = defaultButton;
            parameters.Icon = icon;
            parameters.Text = text;
            return parameters;
        }
    }
}
