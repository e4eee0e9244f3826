using System.Windows.Forms;
using ContactManager;
using Microsoft.ManagementConsole;
using OCSCM.PL;
using Xunit;

namespace OCSCM.Tests
{
    /// <summary>The checks of the New Group dialog and of the configuration property page.</summary>
    public class FormRuleTests : Fixture
    {
        /// <summary>
        /// xUnit builds a new instance of this class for every test, so each test opens its own
        /// host.
        /// </summary>
        private readonly ConsoleHost _host;

        public FormRuleTests()
        {
            _host = Open();
        }

        /// <summary>
        /// The handler is registered before the form is shown. When a check refuses the name, the
        /// form stays visible, and returning Abort lets ShowDialog return. The caller gets the
        /// DialogResult the OK click set: None after a refusal.
        /// </summary>
        private DialogResult NewGroup(string name)
        {
            DialogResult result = DialogResult.None;
            Dialogs.On<NewGroupForm>(f =>
            {
                Dialogs.Type(f, "_newGroupTextBox", name);
                Dialogs.Click(f, "_okButton");
                result = f.DialogResult;
                return f.Visible ? DialogResult.Abort : DialogResult.None;
            });
            _host.SnapIn.Console.ShowDialog(new NewGroupForm());
            return result;
        }

        [Fact]
        public void NewGroupRefusesAnEmptyOrTakenName()
        {
            // Sales is stored before the dialog opens, so the second name collides with it. The
            // first name is only spaces.
            Group("Sales");

            Assert.Equal(DialogResult.None, NewGroup("  "));
            Assert.True(Dialogs.Saw("Please enter valid group name"));
            Assert.Equal(DialogResult.None, NewGroup("Sales"));
            Assert.True(Dialogs.Saw("'Sales' is already exist, please enter new group name"));
            // Neither refusal added a group: only the Sales group from the setup is listed.
            Assert.Single(new ContactManagerProxy().GetContactListGroups());
        }

        [Fact]
        public void NewGroupStopsAt63Groups()
        {
            // Fills the directory to exactly 63 groups, so the next name meets the cap.
            for (int i = 1; i <= 63; i++)
                Group("Group " + i);

            // At the cap the OK click ends the dialog with Cancel rather than leaving it open with
            // None, unlike the other refusals.
            Assert.Equal(DialogResult.Cancel, NewGroup("Group 64"));

            Assert.True(Dialogs.Saw("Maximum no of contact list groups is 63"));
            Assert.Equal(63, new ContactManagerProxy().GetContactListGroups().Count);
        }

        [Fact]
        public void ABadMailAddressOrServerIsNotStored()
        {
            MmcListView view = Show(_host, "Configuration");
            // Item 0 is Mail Server IP and item 1 Mail Account Name, in the order the
            // Configuration view lists them. Both refuse the same text.
            foreach (int item in new[] { 0, 1 })
            {
                _host.SelectResults(view.ResultNodes[item]);
                PropertySheet sheet = _host.Properties();
                Dialogs.Type(sheet.Pages[0].Control, "_valueTextbox", "not valid");

                // Apply returns false when the page refuses the value, and Cancel still closes the
                // sheet.
                Assert.False(_host.Apply(sheet));
                Assert.True(_host.Cancel(sheet));
                Assert.Equal("", sheet.Pages[0].Control.Controls.Find("_valueTextbox", true)[0].Text);
            }
            // The page stores its value as proxyAddresses, as AServerUrlIsAccepted shows, so no
            // such line means neither value was written.
            Assert.DoesNotContain("proxyAddresses", DirectoryText);
        }

        [Fact]
        public void AServerUrlIsAccepted()
        {
            MmcListView view = Show(_host, "Configuration");
            _host.SelectResults(view.ResultNodes[0]);
            PropertySheet sheet = _host.Properties();
            // An https URL passes the server check on item 0, although it is not an IP address.
            Dialogs.Type(sheet.Pages[0].Control, "_valueTextbox", "https://mail.contoso.test");

            Assert.True(_host.Apply(sheet));

            Assert.Contains("proxyAddresses: https://mail.contoso.test", DirectoryText);
        }
    }
}
