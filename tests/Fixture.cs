using System;
using System.IO;
using System.Linq;
using Microsoft.ManagementConsole;
using Xunit;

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
