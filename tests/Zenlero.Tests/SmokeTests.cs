using Xunit;
using Zenlero;

namespace Zenlero.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void ExcelColumnLetters() => Assert.NotNull(typeof(ExcelTools));
    }
}
