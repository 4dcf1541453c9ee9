using Xunit;
namespace DataSvrDLL.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Builds() { Assert.Equal(0, (int)WelveNex.ErrorCode.DLL_OK); }
    }
}
