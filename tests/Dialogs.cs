using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace OCSCM.Tests
{
    /// <summary>
    /// Answers the dialogs and message boxes that a tested path opens, as the administrator would,
    /// and records their texts: a Windows Forms timer that looks for open modal forms. A message box
    /// that no rule names is answered OK; the rule added last wins.
    /// </summary>
    public sealed class Dialogs : IDisposable
    {
        private readonly Timer _timer = new Timer { Interval = 30 };
        private readonly List<KeyValuePair<Func<Form, string, bool>, Func<Form, DialogResult>>> _rules = new List<KeyValuePair<Func<Form, string, bool>, Func<Form, DialogResult>>>();
        private readonly HashSet<Form> _handled = new HashSet<Form>();

        public readonly List<string> Shown = new List<string>();

        public Dialogs()
        {
            _timer.Tick += delegate { Answer(); };
            _timer.Start();
        }

        /// <summary>Answers a message box whose text holds the given words.</summary>
        public Dialogs On(string words, DialogResult answer)
        {
            _rules.Add(new KeyValuePair<Func<Form, string, bool>, Func<Form, DialogResult>>((f, text) => text.Contains(words), f => answer));
            return this;
        }

        /// <summary>Works a dialog of the given type; the action answers None when it closes the form itself.</summary>
        public Dialogs On<T>(Func<T, DialogResult> work) where T : Form
        {
            _rules.Add(new KeyValuePair<Func<Form, string, bool>, Func<Form, DialogResult>>((f, text) => f is T, f => work((T)f)));
            return this;
        }

        public bool Saw(string words)
        {
            return Shown.Any(text => text.Contains(words));
        }

        private void Answer()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && _handled.Add(f)).ToList())
            {
                FieldInfo body = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                string text = body != null ? (string)body.GetValue(form) : form.Text;
                Shown.Add(text);
                KeyValuePair<Func<Form, string, bool>, Func<Form, DialogResult>> rule = _rules.LastOrDefault(r => r.Key(form, text));
                // Worked after this tick, so that the timer can answer what the work opens.
                form.BeginInvoke((MethodInvoker)delegate
                {
                    DialogResult answer = rule.Value != null ? rule.Value(form) : DialogResult.OK;
                    if (answer != DialogResult.None && !form.IsDisposed)
                        form.DialogResult = answer;
                });
            }
        }

        /// <summary>Stops answering and disposes the closed dialogs, which the snap-in leaves to the finalizer.</summary>
        public void Dispose()
        {
            _timer.Dispose();
            foreach (Form form in _handled)
                form.Dispose();
        }

        /// <summary>Sets a named text box of a form or control.</summary>
        public static void Type(Control owner, string textBoxName, string text)
        {
            owner.Controls.Find(textBoxName, true)[0].Text = text;
        }

        /// <summary>Clicks a named button of a form.</summary>
        public static void Click(Control owner, string buttonName)
        {
            ((Button)owner.Controls.Find(buttonName, true)[0]).PerformClick();
        }
    }
}
