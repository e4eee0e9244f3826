using System;
using System.Linq;
using Microsoft.ManagementConsole;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace OCSCM.Tests
{
    /// <summary>
    /// Opens the snap-in and prints what its root shows; OpenSnapInTests starts this as a user who
    /// is not an administrator.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            using (Dialogs dialogs = new Dialogs())
            {
                ConsoleHost host = new ConsoleHost(typeof(OCSContactManagerSnapIn));
                host.Select(host.SnapIn.RootNode);
                MessageViewDescription view = (MessageViewDescription)host.ViewDescription;
                Console.WriteLine(string.Join("|", dialogs.Shown.Concat(new[] { view.Title, view.BodyText, host.SnapIn.RootNode.Children.Count.ToString() })));
            }
        }
    }
}
