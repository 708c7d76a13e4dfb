/*
 * Checks that failures reach callers as status codes: unknown names as 404, which BrowseClient
 * raises as HttpRequestException, and failures inside the service as 500 with the message as the
 * body.
 */
namespace JaldeMex.CitectIDE.Asb.Tests
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using JaldeMex.CitectIDE.Asb.Web.CommonV1;
    using Xunit;

    /// <summary>
    /// Tests of the error paths.
    /// </summary>
    public class ErrorTests : Served
    {
        [Fact]
        public void PagedCollectionWithoutResultsThrows()
        {
            // The test expects PagedCollection to reject null results and name that parameter.
            var error = Assert.Throws<ArgumentNullException>(() => new PagedCollection<object>(null, 0, 0, null, null));
            Assert.Equal("results", error.ParamName);
        }

        [Fact]
        public async Task UnknownInstanceAndTypeAnswerNotFound()
        {
            var error = await Assert.ThrowsAsync<HttpRequestException>(() => this.Client.ReadEntityTypesAsync("Unknown"));
            Assert.Equal(HttpStatusCode.NotFound, error.StatusCode);
            // The instance is known here but the type is not, so no entity route matches and the
            // answer is also 404.
            error = await Assert.ThrowsAsync<HttpRequestException>(() => this.Client.ReadEntitiesAsync<object>("Project", "Unknown"));
            Assert.Equal(HttpStatusCode.NotFound, error.StatusCode);
        }

        [Fact]
        public async Task ProviderErrorAnswersItsMessage()
        {
            using (var http = new HttpClient())
            {
                // A JSON array cannot be read as the Variable type's JObject, so the service fails
                // and answers 500 with a message naming JObject.
                var response = await http.PostAsync(new Uri(this.Address, "Project/entities/Variable"), new StringContent("[1]", Encoding.UTF8));
                Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
                Assert.Contains("JObject", await response.Content.ReadAsStringAsync());
            }
        }
    }
}
