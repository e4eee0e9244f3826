/*
 * Opens the snap-in as the console does and checks what opening leaves behind: the three children
 * of the root, the image list, and the configuration containers written into the directory. The
 * second test runs Program.Main in a separate process under another user and group and compares
 * the one line it prints. That line joins the dialogs shown, the message view's title and body,
 * and the root's child count with |.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.ManagementConsole;
using Xunit;

namespace OCSCM.Tests
{
    public class OpenSnapInTests : Fixture
    {
        [Fact]
        public void OpeningBuildsTheTreeAndTheConfigurationContainers()
        {
            ConsoleHost host = Open();

            ScopeNode root = host.SnapIn.RootNode;
            Assert.Equal("OCS Contact Management", root.DisplayName);
            Assert.Equal(new[] { "Contact List", "Unassigned Users", "Configuration" }, root.Children.Cast<ScopeNode>().Select(n => n.DisplayName));
            // Opening loads twelve small images.
            Assert.Equal(12, host.SnapIn.SmallImages.Images.Count);
            Assert.Contains("dn: CN=Mail Server IP,CN=Configurations Values,CN=OCSConfigurations,DC=contoso,DC=test", DirectoryText);
            Assert.Contains("dn: CN=Public Contact List,CN=OCSConfigurations,DC=contoso,DC=test", DirectoryText);
        }
    
        [Fact]
        public void ANonAdministratorGetsTheErrorView()
        {
            // The test binaries and the X authority file are copied into the per-test folder and
            // opened to every user with chmod, so a process running as uid and gid 65534 can read
            // and run them.
            string bin = Path.Combine(Folder, "bin"), auth = Path.Combine(Folder, "Xauthority");
            Directory.CreateDirectory(bin);
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                File.Copy(file, Path.Combine(bin, Path.GetFileName(file)));
            File.Copy(Environment.GetEnvironmentVariable("XAUTHORITY"), auth);
            foreach (string path in new[] { Folder, bin, auth }.Concat(Directory.GetFiles(bin)))
                Process.Start("chmod", "a+rwx " + path).WaitForExit();
            // setpriv starts the test program as uid and gid 65534 with no supplementary groups,
            // so the snap-in runs as a user outside the administrators group.
            ProcessStartInfo start = new ProcessStartInfo("setpriv", "--reuid=65534 --regid=65534 --clear-groups mono OCSCM.Tests.exe")
                { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = bin };
            // XAUTHORITY and HOME point at the copies in the test folder, not at the running
            // user's files.
            start.EnvironmentVariables["XAUTHORITY"] = auth;
            start.EnvironmentVariables["HOME"] = Folder;

            using (Process snapIn = Process.Start(start))
            {
                string output = snapIn.StandardOutput.ReadToEnd();
                snapIn.WaitForExit();

                // The last field, 0, is the root's child count: on the error view no child nodes
                // are built.
                Assert.Equal("error|OCSCM Error|You don't have sufficient privilge to do this operation." + Environment.NewLine
                    + "Only members in administrators group can do these operation.|0", output.Trim());
            }
        }
    }
}
