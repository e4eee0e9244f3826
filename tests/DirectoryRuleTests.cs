/*
 * Tests the directory-side checks of the contact manager: what the console shows when the domain
 * or server pool cannot be found, which group names, group deletions and new users it refuses, and
 * how it treats group members that are missing from the directory, disabled there or disabled for
 * the server, plus the rebuilding of a damaged configuration. Every test opens the console through
 * the fixture, then calls the proxy directly or opens a node through the host, and checks the
 * dialog texts Dialogs recorded, the state read back through the proxy, or the directory text.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ContactManager;
using DAL.AD;
using Microsoft.ManagementConsole;
using Xunit;

namespace OCSCM.Tests
{
    /// <summary>The directory rules and error paths that the jobs rest on.</summary>
    public class DirectoryRuleTests : Fixture
    {
        /// <summary>
        /// xUnit makes a new instance of the test class for every test, so this proxy and anything
        /// it holds never carry over from one test to the next.
        /// </summary>
        private readonly ContactManagerProxy _proxy = new ContactManagerProxy();

        [Fact]
        public void AnUnreachableDomainLeavesTheRootEmpty()
        {
            // Set before Open, so that the snap-in reads its directory from this path under a
            // folder named missing when the console loads.
            Environment.SetEnvironmentVariable("OCSCM_DIRECTORY", Path.Combine(Folder, "missing", "directory.txt"));

            ConsoleHost host = Open();

            // The failure shows only as a recorded message box, which Dialogs answered OK because
            // no rule names it, and the root is left with no children.
            Assert.Empty(host.SnapIn.RootNode.Children);
            Assert.True(Dialogs.Saw("The domain either does not exist or could not be contacted"));
        }

        [Fact]
        public void AMissingServerPoolLeavesTheRootEmpty()
        {
            // The seeded directory gets the pool01 entry under a CN=Retired container instead, so
            // the pool is no longer where the snap-in looks for it.
            Seed("dn: CN=pool01,", "dn: CN=pool01,CN=Retired,");

            ConsoleHost host = Open();

            Assert.Empty(host.SnapIn.RootNode.Children);
            Assert.True(Dialogs.Saw("Office Communication server or pool either does not exist or could not be contacted"));
        }

        [Fact]
        public void GroupNamesThatBreakTheDnAreRefused()
        {
            Open();

            // A comma separates the parts of a distinguished name, so this name cannot be used
            // unescaped as a CN value; the proxy answers false and reports it in a message box.
            Assert.False(_proxy.AddGroup("Sales, East"));

            Assert.True(Dialogs.Saw("Invalid group name syntax"));
            // The proxy answers null rather than an empty list, so the refused add left no group
            // behind.
            Assert.Null(_proxy.GetContactListGroups());
        }

        [Fact]
        public void AGroupWithMembersIsNotDeleted()
        {
            Open();
            Group("Sales", "Alice Smith");

            // The directory will not remove a container that still holds entries; the message
            // carries the term non-leaf and the member is still counted afterwards.
            Assert.False(_proxy.DeleteGroup("Sales"));

            Assert.True(Dialogs.Saw("non-leaf"));
            Assert.Equal(1, _proxy.GetContactListGroupUsersCount("Sales"));
        }

        [Fact]
        public void AddADUserRefusesAWeakPasswordATakenLogonNameAndATakenName()
        {
            Open();
            string users = "CN=Users,DC=contoso,DC=test";

            // The first two calls differ only in the password and both fail the policy; the third
            // reuses the logon name asmith and the fourth the name Alice Smith, both already taken
            // as the messages checked below show.
            Assert.False(_proxy.AddADUser(users, "", "", "", "Frank Black", "fblack", "fblack", "fblack1!X", "", false, "fblack@contoso.test"));
            Assert.False(_proxy.AddADUser(users, "", "", "", "Frank Black", "fblack", "fblack", "password", "", false, "fblack@contoso.test"));
            Assert.Equal(0, _proxy.IsUserExist("Frank Black"));
            Assert.False(_proxy.AddADUser(users, "", "", "", "Frank Black", "asmith", "asmith", "Pa55word!", "", false, "fblack@contoso.test"));
            Assert.False(_proxy.AddADUser(users, "", "", "", "Alice Smith", "asmith2", "asmith2", "Pa55word!", "", false, "asmith2@contoso.test"));

            // Counts exact texts, so each of the two weak-password calls must have shown the
            // policy message, not just one of them.
            Assert.Equal(2, Dialogs.Shown.Count(text => text == "Password doesn't meet the password policy requirments."));
            Assert.True(Dialogs.Saw("logon name already exist, please enter another one."));
            Assert.True(Dialogs.Saw("User with this name is already exist, please enter another one."));
            // Checked again after the collisions, so none of the four failed calls, including the
            // third that used the name Frank Black, left an entry behind.
            Assert.Equal(0, _proxy.IsUserExist("Frank Black"));
        }

        [Fact]
        public void AMemberMissingFromTheDirectoryIsRemoved()
        {
            ConsoleHost host = Open();
            // Nobody There has no directory entry, so opening the group both reports the member
            // and deletes it from the contact list.
            Group("Sales", "Alice Smith", "Nobody There");

            Assert.Equal(new[] { "Alice Smith" }, Names(OpenGroup(host, "Sales")));

            Assert.True(Dialogs.Saw("'Nobody There' is already exist in contact list but not exist in Active Directory"));
            Assert.True(Dialogs.Saw("'Nobody There' is deleted successfully from contact list"));
            Assert.DoesNotContain("CN=Nobody There", DirectoryText);
        }

        [Fact]
        public void ADisabledMemberIsRemovedOnYes()
        {
            ConsoleHost host = Open();
            Group("Sales", "Alice Smith", "Erin Green");
            // Added before the group is opened, so the timer answers the disabled-account question
            // Yes as soon as it appears; Yes takes the member out of the group container and off
            // the server.
            Dialogs.On("his account is disabled in Active Directory", DialogResult.Yes);

            Assert.Equal(new[] { "Alice Smith" }, Names(OpenGroup(host, "Sales")));

            Assert.True(Dialogs.Saw("'Erin Green' is deleted successfully from contact list"));
            Assert.DoesNotContain("CN=Erin Green,CN=Sales", DirectoryText);
            Assert.Null(_proxy.GetUserInstanceID("sip:egreen@contoso.test"));
        }

        [Fact]
        public void ADisabledMemberIsReenabledOnNo()
        {
            // userAccountControl is a bit mask: 514 is 512 (normal account) plus 2 (account
            // disabled), and 66050 adds 65536 (password never expires); enabling clears only the
            // disabled bit, giving 66048 as checked below.
            Seed("egreen@contoso.test\nuserAccountControl: 514", "egreen@contoso.test\nuserAccountControl: 66050");
            ConsoleHost host = Open();
            Group("Sales", "Erin Green");
            // Answering No keeps the member in the group and enables the account again instead of
            // removing it.
            Dialogs.On("his account is disabled in Active Directory", DialogResult.No);

            Assert.Equal(new[] { "Erin Green" }, Names(OpenGroup(host, "Sales")));

            Assert.True(Dialogs.Saw("'Erin Green' account is enabled successfully in Active Directory"));
            Assert.True(_proxy.GetUserDetails("Erin Green").Enable);
            Assert.Contains("userAccountControl: 66048", DirectoryText);
        }

        [Fact]
        public void AMemberDisabledForTheServerIsReenabledOnNo()
        {
            ConsoleHost host = Open();
            Group("Sales", "Alice Smith", "Bob Jones");
            // Takes Bob Jones off the server after the group holds him, so opening the group meets
            // a member whose server option is off.
            _proxy.DeleteOCSUser(_proxy.GetUserInstanceID("sip:bjones@contoso.test"));
            Dialogs.On("disabled Live Communication option", DialogResult.No);

            Assert.Equal(new[] { "Alice Smith", "Bob Jones" }, Names(OpenGroup(host, "Sales")));

            Assert.True(Dialogs.Saw("Bob Jones account is enabled successfully."));
            // An instance ID for the SIP address again shows that the user is back on the server.
            Assert.NotNull(_proxy.GetUserInstanceID("sip:bjones@contoso.test"));
        }

        [Fact]
        public void MovingTheOnlyMemberStillMovesItInTheDirectory()
        {
            ConsoleHost host = Open();
            Group("Sales", "Alice Smith");
            Group("Marketing");

            // Even as the group's only member, the entry's distinguished name must change to the
            // Marketing container, which the directory text below shows.
            Assert.True(_proxy.MoveOCSUser("Alice Smith", "Sales", "Marketing"));

            Assert.Contains("dn: CN=Alice Smith,CN=Marketing,CN=Public Contact List", DirectoryText);
        }

        [Fact]
        public void ADamagedConfigurationIsRebuilt()
        {
            ConsoleHost host = Open();
            Group("Sales", "Alice Smith");
            // Sets one configuration value, then deletes another entry straight through the
            // directory proxy, leaving the stored configuration incomplete before the
            // Configuration node is shown.
            _proxy.SetItemValue(AdObject.MailSenderName, "Contact Manager");
            new ADProxy().Delete("Mail Server IP", AdObjects.ConfigurationValuesPath);

            MmcListView view = Show(host, "Configuration");

            Assert.True(Dialogs.Saw("Some configuration values are empty,please insert them to make system work correctly"));
            // All four configuration entries are shown again with empty values, the sender name
            // set above included, while the group and its member stay as they were.
            Assert.Equal(4, view.ResultNodes.Count);
            Assert.All(view.ResultNodes, node => Assert.Equal("", node.SubItemDisplayNames[0]));
            Assert.Equal("Sales", Assert.Single(_proxy.GetContactListGroups()).Name);
            Assert.Equal(1, _proxy.GetContactListGroupUsersCount("Sales"));
        }

    }
}
