using System;
using System.IO;
using System.Linq;
using Microsoft.ManagementConsole;

namespace OCSCM.Tests
{
    /// <summary>
    /// A fresh directory and messaging-server file for each test, made from the seed, and the
    /// snap-in opened in the console stand-in as the console opens it.
    /// </summary>
    public abstract class Fixture : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "ocscm-" + Guid.NewGuid().ToString("N"));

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

        /// <summary>Opens the snap-in, answering what its opening shows.</summary>
        protected static ConsoleHost Open()
        {
            using (new Dialogs())
                return new ConsoleHost(typeof(OCSContactManagerSnapIn));
        }

        protected static ScopeNode Child(ScopeNode node, string name)
        {
            return node.Children.Cast<ScopeNode>().Single(n => n.DisplayName == name);
        }

        /// <summary>Selects a node under the root, answering what its view shows.</summary>
        protected static MmcListView Show(ConsoleHost host, string name, Dialogs dialogs = null)
        {
            using (Dialogs own = dialogs == null ? new Dialogs() : null)
                host.Select(Child(host.SnapIn.RootNode, name));
            return (MmcListView)host.View;
        }

        protected static string[] Names(MmcListView view)
        {
            return view.ResultNodes.Select(n => n.DisplayName).ToArray();
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
