/*
 * Calls the contact-manager library directly, the mail manager through its interface, and
 * installutil, and checks the results in the directory and messaging-server files that the base
 * class points the environment at. The constructor opens the snap-in only for what opening writes
 * and discards the host. Each test builds state with Group or MailSettings and then inspects
 * DirectoryText and ServerText. Server records are tab-separated lines: a group line holds the
 * owner's instance ID, the group ID and its name; a contact line holds the owner, the contact's
 * SIP address, True and the group ID.
 */
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ContactManager;
using Xunit;

namespace OCSCM.Tests
{
    /// <summary>The library calls that no screen reaches, mail through IMailManager, and installation.</summary>
    public class LibraryJobTests : Fixture
    {
        /// <summary>
        /// One proxy serves every call in a test. Its writes show up in DirectoryText and
        /// ServerText.
        /// </summary>
        private readonly ContactManagerProxy _proxy = new ContactManagerProxy();

        public LibraryJobTests()
        {
            Open();
        }

        [Fact]
        public void AddADUserCreatesAnEnabledUserWithPasswordAndSipAddress()
        {
            // The display name given here is what IsUserExist and GetUserDetails find the user by.
            // The SIP address comes back as the last argument with sip: put in front.
            Assert.True(_proxy.AddADUser("CN=Users,DC=contoso,DC=test", "Frank", "F", "Black", "Frank Black", "fblack", "fblack", "Pa55word!", "fblack@contoso.test", false, "fblack@contoso.test"));

            Assert.Equal(1, _proxy.IsUserExist("Frank Black"));
            OCSUser frank = _proxy.GetUserDetails("Frank Black");
            Assert.True(frank.Enable && frank.OCSEnable);
            Assert.Equal("sip:fblack@contoso.test", frank.Sip);
            Assert.NotNull(_proxy.GetUserInstanceID(frank.Sip));
            // The password reaches the directory only under unicodePwd, never as its plain text.
            Assert.Contains("unicodePwd: ", DirectoryText);
            Assert.DoesNotContain("Pa55word!", DirectoryText);

            // A second user with an empty initial, an empty mail address and a comma in the
            // display name is still created and found by that name.
            Assert.True(_proxy.AddADUser("CN=Users,DC=contoso,DC=test", "Grace", "", "Hall", "Hall, Grace", "ghall", "ghall", "Pa55word!", "", false, "ghall@contoso.test"));
            Assert.Equal(1, _proxy.IsUserExist("Hall, Grace"));
        }

        [Fact]
        public void EnableOcsUserGivesTheUserASipAddressInTheDomain()
        {
            OCSUser carol = _proxy.GetUserDetails("Carol White");

            // The user is passed by ref, and the new Sip and UserInstanceID are written back into
            // carol, which the asserts below read.
            Assert.True(_proxy.EnableOcsUser(ref carol));

            // With no domain chosen, the address is the account name at contoso.test. Assign in
            // SnapInJobTests instead takes sip.contoso.test from its dialog.
            Assert.Equal("sip:cwhite@contoso.test", carol.Sip);
            Assert.Equal(carol.UserInstanceID, _proxy.GetUserInstanceID("sip:cwhite@contoso.test"));
        }

        [Fact]
        public void ContactListQueriesSeeGroupsMembersAndTheirInstances()
        {
            // The list is empty before any group exists. Afterwards it gives the groups, and each
            // group's members, in the order they were added.
            Assert.Empty(_proxy.GetContactListTEST());
            Group("Sales", "Alice Smith", "Bob Jones");
            Group("Marketing");

            Assert.Equal(new[] { "Sales", "Marketing" }, _proxy.GetContactListTEST().Select(g => g.Name));
            Assert.Equal(new[] { "Alice Smith", "Bob Jones" }, _proxy.GetContactListTEST()[0].OCSUsers.Select(u => u.CN));
            Assert.Equal(2, _proxy.GetContactListGroupUsersCount("Sales"));
            // Member instance IDs come back in member order: Alice, then Bob.
            Assert.Equal(new[] { _proxy.GetUserInstanceID("sip:asmith@contoso.test"), _proxy.GetUserInstanceID("sip:bjones@contoso.test") },
                _proxy.GetContactListUserInstanceIDs().Cast<string>());
            // The seed holds exactly one server pool value.
            Assert.Equal(new[] { "pool01" }, _proxy.GetServerPoolValues().Cast<string>());
        }

        [Fact]
        public void AssignContactListToOCSUserFillsBothWays()
        {
            Group("Sales", "Alice Smith");
            OCSUser bob = _proxy.GetUserDetails("Bob Jones");

            // Bob gets a Sales group holding Alice. Alice, the existing member, gets a group named
            // by the second argument that holds Bob. Both groups have ID 1, the first group either
            // user holds on the server.
            Assert.True(_proxy.AssignContactListToOCSUser(bob, "Team"));

            string alice = _proxy.GetUserInstanceID("sip:asmith@contoso.test");
            Assert.Contains("group\t" + bob.UserInstanceID + "\t1\tSales", ServerText);
            Assert.Contains("contact\t" + bob.UserInstanceID + "\tsip:asmith@contoso.test\tTrue\t1", ServerText);
            Assert.Contains("group\t" + alice + "\t1\tTeam", ServerText);
            Assert.Contains("contact\t" + alice + "\tsip:bjones@contoso.test\tTrue\t1", ServerText);
        }

        [Fact]
        public void CreateContactGroupAndAddContactKeepTheContact()
        {
            string alice = _proxy.GetUserInstanceID("sip:asmith@contoso.test");

            // Asking again for a name the user already holds returns the same ID rather than
            // making a second group.
            uint group = _proxy.CreateContactGroup("Friends", alice);
            _proxy.AddContact(alice, "sip:bjones@contoso.test", group);

            Assert.Equal(group, _proxy.CreateContactGroup("Friends", alice));
            Assert.Contains("contact\t" + alice + "\tsip:bjones@contoso.test\tTrue\t" + group, ServerText);
            // DeleteOCSUserContacts removes every contact of the user, so no contact record is
            // left in the file.
            Assert.True(_proxy.DeleteOCSUserContacts(alice));
            Assert.DoesNotContain("contact\t", ServerText);
        }

        [Fact]
        public void DeleteGroupRemovesItFromTheDirectoryAndTheMembersServerGroups()
        {
            // Bob's assignment to Old gives Alice a server group named Old that holds Bob.
            // Deleting her contacts empties it, because a group that still holds contacts is not
            // deleted (see ServerRuleTests).
            Group("Sales", "Alice Smith", "Bob Jones");
            Group("Old");
            Assert.True(_proxy.AssignContactListToOCSUser(_proxy.GetUserDetails("Bob Jones"), "Old"));
            string alice = _proxy.GetUserInstanceID("sip:asmith@contoso.test");
            _proxy.DeleteOCSUserContacts(alice);

            Assert.True(_proxy.DeleteGroup("Old"));

            Assert.DoesNotContain("CN=Old,", DirectoryText);
            Assert.DoesNotContain("\tOld", ServerText);
        }

        [Fact]
        public void MailManagerSendsTheBodyToEveryMember()
        {
            Group("Sales", "Alice Smith", "Bob Jones");
            MailSettings();

            using (SmtpSink mail = new SmtpSink())
            {
                ((MailManager.IMailManager)new MailManagerProxy()).SendMail("Contact list changed");

                // Both members appear as recipients of one single message.
                string message = mail.Messages.Single();
                Assert.Contains("RCPT TO:<asmith@contoso.test>", message);
                Assert.Contains("RCPT TO:<bjones@contoso.test>", message);
                Assert.Contains("Subject: OCSCM Notification", message);
                Assert.Contains("Contact list changed", message);
            }
        }

        [Fact]
        public void InstallUtilInstallsAndUninstallsTheSnapIn()
        {
            // Runs installutil twice from the snap-in assembly's folder, first to install and then
            // with /u to uninstall. Each run's output must name the installer step it reaches.
            foreach (string arguments in new[] { "", "/u " })
            {
                ProcessStartInfo start = new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe " + arguments + "OCSCM.dll")
                    { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = Path.GetDirectoryName(typeof(OCSContactManagerSnapIn).Assembly.Location) };
                using (Process installUtil = Process.Start(start))
                {
                    string output = installUtil.StandardOutput.ReadToEnd();
                    installUtil.WaitForExit();
                    // A nonzero exit code fails the test before the output is checked.
                    Assert.Equal(0, installUtil.ExitCode);
                    Assert.Contains(arguments == "" ? "OnCommitted" : "OnAfterUninstall", output);
                }
            }
        }
    }
}
