namespace JaldeMex.CitectIDE.Asb.Tests
{
    using System;
    using JaldeMex.CitectIDE.Asb.Web.CommonV1;
    using Xunit;

    /// <summary>
    /// Tests of the error paths.
    /// </summary>
    public class ErrorTests
    {
        [Fact]
        public void PagedCollectionWithoutResultsThrows()
        {
            var error = Assert.Throws<ArgumentNullException>(() => new PagedCollection<object>(null, 0, 0, null, null));
            Assert.Equal("results", error.ParamName);
        }
    }
}
