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
            Assert.Equal(12, host.SnapIn.SmallImages.Images.Count);
            Assert.Contains("dn: CN=Mail Server IP,CN=Configurations Values,CN=OCSConfigurations,DC=contoso,DC=test", DirectoryText);
            Assert.Contains("dn: CN=Public Contact List,CN=OCSConfigurations,DC=contoso,DC=test", DirectoryText);
        }
    }
}
