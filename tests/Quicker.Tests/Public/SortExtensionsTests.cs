using Quicker.Public.Extensions;
using Xunit;

namespace Quicker.Tests.Public
{
    // OrderByLogical calls shlwapi's StrCmpLogicalW: needs the native Windows-API stand-in of stubs/.
    public class SortExtensionsTests
    {
        [Fact]
        public void OrderByLogical_SortsDigitRunsByValueAndEmptyLast()
        {
            var list = new[] { "a10", "a2", "", "B1", "a01x", "a1" };
            Assert.Equal(new[] { "a1", "a01x", "a2", "a10", "B1", "" }, list.OrderByLogical());
            Assert.Equal(new[] { "", "B1", "a10", "a2", "a01x", "a1" }, list.OrderByLogical(false));
        }
    }
}
