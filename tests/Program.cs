[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace OCSCM.Tests
{
    public static class Program
    {
        public static void Main()
        {
        }
    }
}
