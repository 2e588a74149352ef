using System;
using Xunit;
namespace Opossum.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Settings()
        {
            using (var host = new TestHost())
            {
                Assert.Equal("python3", Opossum2_0_Proto_A.IO_Python.GetPythonPath());
                Assert.Equal(5, host.Example.Document.Objects.Count);

            }
        }
    }
}
