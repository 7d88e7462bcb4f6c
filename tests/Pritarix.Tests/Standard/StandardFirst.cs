using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("Pritarix.Tests.Standard.StandardFirst", "Pritarix.Tests")]

namespace Pritarix.Tests.Standard
{
    /// <summary>
    /// The log manager is process-wide and kept by whoever sets it up first: the 003 tests run before the
    /// apps' tests, which leave it wired to their closed UI threads.
    /// </summary>
    public class StandardFirst : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections) =>
            testCollections.OrderBy(c => c.DisplayName.Contains(".Standard.") ? 0 : 1);
    }
}
