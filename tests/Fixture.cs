using System;
using System.IO;
using System.Linq;
using Microsoft.ManagementConsole;
using Xunit;
using Action = Microsoft.ManagementConsole.Action;

namespace OCSCM.Tests
{
    /// <summary>
    /// A fresh directory and messaging-server file for each test, made from the seed, and the
    /// snap-in opened in the console stand-in as the console opens it.
    /// </summary>
    public abstract class Fixture : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "ocscm-" + Guid.NewGuid().ToString("N"));

        /// <summary>Answers every dialog the test opens; a test adds its own answers.</summary>
        protected readonly Dialogs Dialogs = new Dialogs();

        protected Fixture()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("OCSCM_DIRECTORY", Path.Combine(Folder, "directory.txt"));
            Environment.SetEnvironmentVariable("OCSCM_SERVER", Path.Combine(Folder, "server.txt"));
        }

        protected string DirectoryText
        {
            get { return File.ReadAllText(Path.Combine(Folder, "directory.txt")); }
        }

        protected string ServerText
        {
            get { return File.ReadAllText(Path.Combine(Folder, "server.txt")); }
        }

        /// <summary>Starts the directory from the seed with one piece of its text replaced.</summary>
        protected void Seed(string text, string replacement)
        {
            File.WriteAllText(Path.Combine(Folder, "directory.txt"),
                File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "directory-seed.txt")).Replace(text, replacement));
        }

        protected static ConsoleHost Open()
        {
            return new ConsoleHost(typeof(OCSContactManagerSnapIn));
        }

        /// <summary>Adds a contact list group with members, as the Assign job leaves it in the directory.</summary>
        protected static void Group(string name, params string[] members)
        {
            ContactManager.ContactManagerProxy proxy = new ContactManager.ContactManagerProxy();
            Assert.True(proxy.ValidateDomain() && proxy.AddGroup(name));
            foreach (string member in members)
                Assert.True(proxy.AddUserToContactGroup(member, name));
        }

        /// <summary>Fills in the four mail settings, naming the mail server on 127.0.0.1.</summary>
        protected static void MailSettings()
        {
            ContactManager.ContactManagerProxy proxy = new ContactManager.ContactManagerProxy();
            proxy.SetItemValue(ContactManager.AdObject.MailServerIP, "127.0.0.1");
            proxy.SetItemValue(ContactManager.AdObject.MailAccountName, "ocscm@contoso.test");
            proxy.SetItemValue(ContactManager.AdObject.MailAccountPassword, "secret");
            proxy.SetItemValue(ContactManager.AdObject.MailSenderName, "Contact Manager");
        }

        protected static ScopeNode Child(ScopeNode node, string name)
        {
            return node.Children.Cast<ScopeNode>().Single(n => n.DisplayName == name);
        }

        /// <summary>Selects a node under the root.</summary>
        protected static MmcListView Show(ConsoleHost host, string name)
        {
            host.Select(Child(host.SnapIn.RootNode, name));
            return (MmcListView)host.View;
        }

        /// <summary>Selects a group node under Contact List.</summary>
        protected static MmcListView OpenGroup(ConsoleHost host, string name)
        {
            Show(host, "Contact List");
            host.Select(Child(host.SelectedNode, name));
            return (MmcListView)host.View;
        }

        /// <summary>Finds an action by name, in action groups too.</summary>
        protected static Action Action(ActionsPaneItemCollection items, string name)
        {
            foreach (ActionsPaneExtendedItem item in items)
            {
                if (item.DisplayName == name && item is Action)
                    return (Action)item;
                ActionGroup group = item as ActionGroup;
                Action inside = group == null ? null : Action(group.Items, name);
                if (inside != null)
                    return inside;
            }
            return null;
        }

        protected static string[] Names(MmcListView view)
        {
            return view.ResultNodes.Select(n => n.DisplayName).ToArray();
        }

        public void Dispose()
        {
            Dialogs.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
