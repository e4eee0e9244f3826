using System.Linq;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using OCSCM.PL;
using Xunit;

namespace OCSCM.Tests
{
    /// <summary>The jobs an administrator does in the console, one test a job.</summary>
    public class SnapInJobTests : Fixture
    {
        [Fact]
        public void ContactListShowsItsGroups()
        {
            ConsoleHost host = Open();
            // The groups are added after opening. Selecting Contact List shows them as child nodes
            // in the order they were added.
            Group("Sales");
            Group("Marketing");

            Show(host, "Contact List");

            Assert.Equal(new[] { "Sales", "Marketing" }, host.SelectedNode.Children.Cast<ScopeNode>().Select(n => n.DisplayName));
            Assert.Equal(typeof(GrouptListView), ((MmcListViewDescription)host.SelectedNode.Children[0].ViewDescriptions[0]).ViewType);
        }

        [Fact]
        public void AnEmptyContactListSaysSo()
        {
            ConsoleHost host = Open();

            Show(host, "Contact List");

            // With no groups, selecting Contact List reports that the list is empty.
            Assert.True(Dialogs.Saw("Contact List is Empty"));
        }

        [Fact]
        public void NewGroupAddsAGroupNode()
        {
            ConsoleHost host = Open();
            Show(host, "Contact List");
            // The name is typed with spaces around it, but the group, its node and its directory
            // entry all use the trimmed name.
            Dialogs.On<NewGroupForm>(f => { Dialogs.Type(f, "_newGroupTextBox", " Sales "); Dialogs.Click(f, "_okButton"); return DialogResult.None; });

            host.Invoke(Action(host.SelectedNode.ActionsPaneItems, "New Group"));

            Assert.True(Dialogs.Saw("'Sales' is created successfully"));
            Assert.Equal("Sales", host.SelectedNode.Children[0].DisplayName);
            Assert.Contains("dn: CN=Sales,CN=Public Contact List,", DirectoryText);
        }

        [Fact]
        public void SearchListsTheMatchingMembers()
        {
            ConsoleHost host = Open();
            Group("Sales", "Alice Smith", "Bob Jones");
            Show(host, "Contact List");
            ListView results = null;
            Dialogs.On<Search>(f =>
            {
                // The search text is upper-case, yet it matches Alice Smith, so the search ignores
                // case.
                Dialogs.Type(f, "_userNameTextBox", "ALI");
                Dialogs.Click(f, "_searchButton");
                // The result list is read inside the handler, while the form is still open, and
                // kept for the asserts.
                results = (ListView)f.Controls.Find("_resultListView", true)[0];
                return DialogResult.Cancel;
            });
            host.Invoke(Action(host.SelectedNode.ActionsPaneItems, "Search"));

            // The single matching row holds the group, the member's name and the member's SIP
            // address.
            Assert.Equal(new[] { "Sales", "Alice Smith", "sip:asmith@contoso.test" },
                results.Items.Cast<ListViewItem>().Single().SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
        }

        [Fact]
        public void AGroupListsItsMembersWithTheirSipAddress()
        {
            ConsoleHost host = Open();
            Group("Sales", "Alice Smith", "Bob Jones");

            MmcListView view = OpenGroup(host, "Sales");

            Assert.Equal(new[] { "Alice Smith", "Bob Jones" }, Names(view));
            // The first sub-item of a member row is the member's SIP address.
            Assert.Equal("sip:bjones@contoso.test", view.ResultNodes[1].SubItemDisplayNames[0]);
        }

        [Fact]
        public void MoveToPutsTheMemberInTheOtherGroup()
        {
            ConsoleHost host = Open();
            Group("Sales", "Alice Smith", "Bob Jones");
            Group("Marketing");
            MmcListView view = OpenGroup(host, "Sales");
            // With Alice selected, the actions include one for each other group, named after it.
            // Invoking Marketing moves her there.
            host.SelectResults(view.ResultNodes[0]);

            host.Invoke(Action(host.SelectionActions, "Marketing"));

            Assert.True(Dialogs.Saw("' Alice Smith ' is moved to ' Marketing ' successfully."));
            // The Sales view drops her at once, the directory places her under Marketing, and a
            // server contact record for her remains.
            Assert.Equal(new[] { "Bob Jones" }, Names(view));
            Assert.Contains("dn: CN=Alice Smith,CN=Marketing,CN=Public Contact List", DirectoryText);
            Assert.Matches(@"contact\t\S+\tsip:asmith@contoso.test\tTrue", ServerText);
        }

        [Fact]
        public void ReassignRebuildsTheMembersContacts()
        {
            ConsoleHost host = Open();
            Group("Sales", "Alice Smith", "Bob Jones");
            MmcListView view = OpenGroup(host, "Sales");
            host.SelectResults(view.ResultNodes[1]);
            // The re-assign confirmation is answered Yes before the action runs.
            Dialogs.On("Are you sure you want to re-assign", DialogResult.Yes);

            host.Invoke(Action(host.SelectionActions, "Reassign contacts"));

            Assert.True(Dialogs.Saw("Contacts List is re-assigned to ' Bob Jones ' successfully"));
            string bob = new ContactManager.ContactManagerProxy().GetUserInstanceID("sip:bjones@contoso.test");
            // Bob gets a Sales group with ID 1 that holds Alice, as Assign gives it.
            Assert.Contains("group\t" + bob + "\t1\tSales", ServerText);
            Assert.Contains("contact\t" + bob + "\tsip:asmith@contoso.test\tTrue\t1", ServerText);
        }

        [Fact]
        public void DeleteRemovesTheMemberAndMailsTheOthers()
        {
            ConsoleHost host = Open();
            Group("Sales", "Alice Smith", "Bob Jones");
            MailSettings();
            MmcListView view = OpenGroup(host, "Sales");
            host.SelectResults(view.ResultNodes[1]);
            // Two dialogs are answered Yes: the delete confirmation and the offer to mail the
            // remaining members.
            Dialogs.On("Are you sure you want to delete ' Bob Jones ' ?", DialogResult.Yes).On("Do you like to send", DialogResult.Yes);

            using (SmtpSink mail = new SmtpSink())
            {
                // Delete acts on the selected result, Bob.
                host.Delete();

                Assert.Equal(new[] { "Alice Smith" }, Names(view));
                Assert.DoesNotContain("CN=Bob Jones,CN=Sales", DirectoryText);
                Assert.True(Dialogs.Saw("Notification email sent successfully"));
                string message = mail.Messages.Single();
                // The notice goes only to Alice, the one member left.
                Assert.Contains("RCPT TO:<asmith@contoso.test>", message);
                Assert.Contains("This is anotification that ' Bob Jones ' is removed from your commuicator contact list.", message);
            }
        }

        [Fact]
        public void UnassignedUsersListsTheDirectoryUsersOutsideTheContactList()
        {
            // The seed's plain name for David Brown is replaced by one with an escaped comma and
            // parentheses. The list shows it unescaped, and Group finds him by that unescaped
            // name.
            Seed("CN=David Brown,", "CN=Brown\\, David (IT),");
            ConsoleHost host = Open();
            MmcListView view = Show(host, "Unassigned Users");
            Assert.Equal(new[] { "Alice Smith", "Bob Jones", "Carol White", "Brown, David (IT)" }, Names(view));
            Assert.Equal("4 users", view.DescriptionBarText);
            // The two users added to Sales stay in the list until Refresh rebuilds it and its
            // count.
            Group("Sales", "Alice Smith", "Brown, David (IT)");

            host.Invoke(Action(view.ModeActionsPaneItems, "Refresh"));

            Assert.Equal(new[] { "Bob Jones", "Carol White" }, Names(view));
            Assert.Equal("2 users", view.DescriptionBarText);
        }

        [Fact]
        public void AssignEnablesTheUserAndFillsBothContactLists()
        {
            ConsoleHost host = Open();
            Group("Sales", "Alice Smith");
            MmcListView view = Show(host, "Unassigned Users");
            host.SelectResults(view.ResultNodes.Single(n => n.DisplayName == "Carol White"));
            Dialogs.On<EnableOCSUserForm>(f =>
            {
                ((ComboBox)f.Controls.Find("LCSDomainAddresscomboBox", true)[0]).SelectedItem = "sip.contoso.test";
                Dialogs.Click(f, "_okButton");
                return DialogResult.None;
            });

            host.Invoke(Action(host.SelectionActions, "Sales"));

            Assert.True(Dialogs.Saw("' Carol White ' assigned to 'Sales' successfully"));
            // With Alice already in Sales three users were unassigned, and Carol's assignment
            // leaves two.
            Assert.Equal("2 users", view.DescriptionBarText);
            Assert.Contains("msRTCSIP-PrimaryUserAddress: sip:cwhite@sip.contoso.test", DirectoryText);
            Assert.Contains("dn: CN=Carol White,CN=Sales,CN=Public Contact List", DirectoryText);
            ContactManager.ContactManagerProxy proxy = new ContactManager.ContactManagerProxy();
            string carol = proxy.GetUserInstanceID("sip:cwhite@sip.contoso.test"), alice = proxy.GetUserInstanceID("sip:asmith@contoso.test");
            // Contacts go both ways: Carol holds Alice, and Alice holds Carol.
            Assert.Contains("contact\t" + carol + "\tsip:asmith@contoso.test\tTrue", ServerText);
            Assert.Contains("contact\t" + alice + "\tsip:cwhite@sip.contoso.test\tTrue", ServerText);
        }

        [Fact]
        public void AssignStopsWhenTheServerOffersNoSipDomain()
        {
            // Setting the seed's default-domain flag to False leaves no SIP domain to offer, so
            // the job stops before Carol is enabled or added to the group.
            Seed("msRTCSIP-DefaultDomain: True", "msRTCSIP-DefaultDomain: False");
            ConsoleHost host = Open();
            Group("Sales", "Alice Smith");
            MmcListView view = Show(host, "Unassigned Users");
            host.SelectResults(view.ResultNodes.Single(n => n.DisplayName == "Carol White"));

            host.Invoke(Action(host.SelectionActions, "Sales"));

            Assert.True(Dialogs.Saw("no SIP domain"));
            // All three unassigned users remain in the list.
            Assert.Equal(3, view.ResultNodes.Count);
            Assert.DoesNotContain("CN=Carol White,CN=Sales", DirectoryText);
        }

        [Fact]
        public void AssignOffersANewGroupWhenThereIsNone()
        {
            ConsoleHost host = Open();
            MmcListView view = Show(host, "Unassigned Users");
            // Result 0 is Alice Smith. With no groups, the selection actions offer New Group,
            // which creates the group and then assigns her to it.
            host.SelectResults(view.ResultNodes[0]);
            Dialogs.On<NewGroupForm>(f => { Dialogs.Type(f, "_newGroupTextBox", "Sales"); Dialogs.Click(f, "_okButton"); return DialogResult.None; });

            host.Invoke(Action(host.SelectionActions, "New Group"));

            Assert.True(Dialogs.Saw("'Sales' is created successfully"));
            Assert.True(Dialogs.Saw("' Alice Smith ' assigned to 'Sales' successfully"));
            Assert.Contains("dn: CN=Alice Smith,CN=Sales,CN=Public Contact List", DirectoryText);
        }

        [Fact]
        public void ConfigurationShowsTheMailSettingsWithThePasswordMaskedAndRefreshes()
        {
            ConsoleHost host = Open();
            // The password is set before the view is selected, so its masked form shows. The
            // sender name is set only afterwards, so it appears only after Refresh.
            new ContactManager.ContactManagerProxy().SetItemValue(ContactManager.AdObject.MailAccountPassword, "secret");

            MmcListView view = Show(host, "Configuration");

            Assert.Equal(new[] { "Mail Server IP", "Mail Account Name", "Mail Account Password", "Mail Sender Name" }, Names(view));
            Assert.Equal(MmcListViewMode.Report, view.Mode);
            // The mask has nine dots while secret has six letters, so the mask's length does not
            // follow the password.
            Assert.Equal("•••••••••", view.ResultNodes[2].SubItemDisplayNames[0]);
            new ContactManager.ContactManagerProxy().SetItemValue(ContactManager.AdObject.MailSenderName, "Contact Manager");

            host.Invoke(Action(view.ActionsPaneItems, "Refresh"));

            Assert.Equal("Contact Manager", view.ResultNodes[3].SubItemDisplayNames[0]);
        }

        [Fact]
        public void PropertiesStoresAValidSetting()
        {
            ConsoleHost host = Open();
            MmcListView view = Show(host, "Configuration");
            // Result 1 is Mail Account Name.
            host.SelectResults(view.ResultNodes[1]);

            PropertySheet sheet = host.Properties();
            Dialogs.Type(sheet.Pages[0].Control, "_valueTextbox", "ocscm@contoso.test");

            // Ok applies and closes the sheet, and the row shows the new value without a refresh.
            Assert.True(host.Ok(sheet));
            Assert.Equal("ocscm@contoso.test", view.ResultNodes[1].SubItemDisplayNames[0]);
            // The value is stored as proxyAddresses on that setting's container under
            // Configurations Values.
            Assert.Contains("dn: CN=Mail Account Name,CN=Configurations Values,CN=OCSConfigurations,DC=contoso,DC=test\nobjectClass: top\nobjectClass: container\nproxyAddresses: ocscm@contoso.test", DirectoryText);
        }

    }
}
