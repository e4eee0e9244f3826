/*
 * Tests the messaging-server layer's limits and failures through the proxy, and through OCSProxy
 * directly where a raw result code is checked. The constructor opens the snap-in and looks up
 * Alice's instance ID, which most tests use as the owner of new groups and contacts. The proxy
 * reports failures as dialogs, which the tests read back with Dialogs.Saw, while OCSProxy returns
 * numbers.
 */
using System;
using System.IO;
using System.Linq;
using ContactManager;
using DAL.OCS;
using Microsoft.ManagementConsole;
using Xunit;

namespace OCSCM.Tests
{
    /// <summary>The messaging server's rules and error paths that the jobs rest on, and the mail's.</summary>
    public class ServerRuleTests : Fixture
    {
        private readonly ContactManagerProxy _proxy = new ContactManagerProxy();
        private readonly string _alice;

        public ServerRuleTests()
        {
            Open();
            _alice = _proxy.GetUserInstanceID("sip:asmith@contoso.test");
        }

        [Fact]
        public void AUserHoldsAtMost64Groups()
        {
            // Group IDs count up from 1, so the 64 groups get IDs 1 through 64.
            for (int i = 1; i <= 64; i++)
                Assert.Equal((uint)i, _proxy.CreateContactGroup("Group " + i, _alice));

            // The 65th group is refused. The proxy returns uint.MaxValue and shows a dialog, while
            // OCSProxy.CreateGroup returns 40 for the same request.
            Assert.Equal(uint.MaxValue, _proxy.CreateContactGroup("One more", _alice));

            Assert.True(Dialogs.Saw("User have aready the Maximum number of groups"));
            uint groupID = 0;
            Assert.Equal(40, new OCSProxy().CreateGroup(ref groupID, "One more", _alice));
        }

        [Fact]
        public void AssignCountsTheMembersWhoseGroupsAreFull()
        {
            // The host from the constructor is not kept, so this test opens its own to select and
            // invoke actions.
            ConsoleHost host = new ConsoleHost(typeof(OCSContactManagerSnapIn));
            // Alice is the only Sales member and already holds 64 server groups. Assigning Bob to
            // Sales therefore cannot give her a group for him: the job counts her as one full
            // member and still assigns Bob.
            Group("Sales", "Alice Smith");
            for (int i = 1; i <= 64; i++)
                _proxy.CreateContactGroup("Group " + i, _alice);
            MmcListView view = Show(host, "Unassigned Users");
            host.SelectResults(view.ResultNodes.Single(n => n.DisplayName == "Bob Jones"));

            host.Invoke(Action(host.SelectionActions, "Sales"));

            Assert.True(Dialogs.Saw("(1) OCS Users have aready the maximum number of groups"));
            Assert.True(Dialogs.Saw("' Bob Jones ' assigned to 'Sales' successfully"));
        }

        [Fact]
        public void AGroupThatStillHoldsContactsIsNotDeleted()
        {
            // Alice gets a Friends group holding Bob, so deleting her groups while that contact
            // remains fails.
            _proxy.AddContact(_alice, "sip:bjones@contoso.test", _proxy.CreateContactGroup("Friends", _alice));

            Assert.False(_proxy.DeleteOCSUserGroups(_alice));

            Assert.True(Dialogs.Saw("Error while deleteing group that still has contacts"));
            // Once her contacts are gone her groups can be deleted, and no server record is left.
            Assert.True(_proxy.DeleteOCSUserContacts(_alice) && _proxy.DeleteOCSUserGroups(_alice));
            Assert.Equal("", ServerText);
        }

        [Fact]
        public void AContactNeedsASipAddressAndAGroupOfTheUser()
        {
            // NewAddContact returns 50 for each of three calls: an address without sip:, a group
            // ID one past the only group she holds, and a call that changes only the owner ID.
            uint group = _proxy.CreateContactGroup("Friends", _alice);
            OCSProxy server = new OCSProxy();

            Assert.Equal(50, server.NewAddContact(_alice, "bjones@contoso.test", group));
            Assert.Equal(50, server.NewAddContact(_alice, "sip:bjones@contoso.test", group + 1));
            Assert.Equal(50, server.NewAddContact("{00000000-0000-0000-0000-000000000000}", "sip:bjones@contoso.test", group));
            // Through the proxy, the address without sip: is reported as a dialog instead.
            _proxy.AddContact(_alice, "bjones@contoso.test", group);

            Assert.True(Dialogs.Saw("User Sip is not a valid address"));
            // None of the refused calls wrote a contact record.
            Assert.DoesNotContain("contact", ServerText);
        }

        [Fact]
        public void AnUnreachableServerIsReported()
        {
            // Points the server file into a folder that does not exist. The base constructor sets
            // the variable again for every test, so only this test is affected.
            Environment.SetEnvironmentVariable("OCSCM_SERVER", Path.Combine(Folder, "missing", "server.txt"));

            Assert.False(_proxy.DeleteOCSUserContacts(_alice));
            // The two calls report the failure with the two different messages checked below.
            Assert.False(_proxy.GetGroupNo("Sales", _alice));

            Assert.True(Dialogs.Saw("The OCS Server either does not exist or could not be contacted"));
            Assert.True(Dialogs.Saw("OCS service is unavaiable ,Please try again."));
        }

        [Fact]
        public void MailIsNotSentWithoutSettingsOrAServer()
        {
            Group("Sales", "Alice Smith");

            // No mail item has been set yet, so SendMail stops at the configuration check.
            _proxy.SendMail("Not sent");
            Assert.True(Dialogs.Saw("some mail configuration items is not set correctly"));

            MailSettings();
            _proxy.SendMail("Not sent");
            Assert.True(Dialogs.Saw("Error in sending notification mail"));
            // Called with explicit arguments, MailManagerProxy.SendMail returns a nonzero value on
            // the same failure.
            Assert.NotEqual(0, new MailManagerProxy().SendMail(new System.Net.Mail.MailAddressCollection { "asmith@contoso.test" }, "Contact Manager",
                "Subject", "Body", "127.0.0.1", "ocscm@contoso.test", "secret"));
        }
    }
}
