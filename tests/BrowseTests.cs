/*
 * Each test drives a fresh service from Served, mostly through BrowseClient, so it sees only what
 * it creates. xUnit builds a new class instance for every test, which gives each test its own
 * port, provider and upload folder. The paging test uses a raw HttpClient, because BrowseClient
 * sends no paging query and follows no links.
 */
namespace JaldeMex.CitectIDE.Asb.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using JaldeMex.CitectIDE.Asb.Web.CommonV1;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Xunit;

    /// <summary>
    /// Tests of the browse jobs, through the client and the service over the stand-in.
    /// </summary>
    public class BrowseTests : Served
    {
        [Fact]
        public async Task EntityTypesComeBack()
        {
            var types = (await this.Client.ReadEntityTypesAsync("Project")).Results;
            // Definitions come back in the order Served passed them.
            Assert.Equal(new[] { "Variable", "Document" }, types.Select(type => type.Name));
            Assert.Equal(new[] { false, true }, types.Select(type => type.IsFile));
            // EntityType survives the JSON round trip as a Type.
            Assert.All(types, type => Assert.Equal(typeof(JObject), type.EntityType));
        }

        [Fact]
        public async Task BrowsesDownToAnEntity()
        {
            var entity = await this.Client.CreateEntityAsync("Project", "Variable", new JObject { ["Name"] = "Speed" });
            var root = (await this.Client.ReadHierarchiesAsync("Project")).Results.Single().RootNode;
            // The root has one child node per entity type, in definition order.
            Assert.Equal(new[] { "Variable", "Document" }, root.Children.Select(node => node.Name));
            var typeNode = await this.Client.ReadNodeAsync("Project", root.Children.First().Id);
            var node = Assert.Single(typeNode.Children);
            Assert.Equal("Speed", node.Name);
            var detail = await this.Client.ReadNodeDetailAsync<JObject>("Project", node.Id);
            // The detail is the stored entity, equal to what creation returned, Id included.
            Assert.Equal(entity, detail);
        }

        [Fact]
        public async Task CreatesReadsReplacesListsAndDeletesEntities()
        {
            var entity = await this.Client.CreateEntityAsync("Project", "Variable", new JObject { ["Name"] = "Speed" });
            // The Id is assigned on creation and comes back as a string.
            var id = (string)entity["Id"];
            Assert.Equal(entity, await this.Client.ReadEntityAsync<JObject>("Project", "Variable", id));
            entity["Name"] = "Pressure";
            // The replacement body still carries the Id, which the service relies on, since the
            // path id is not passed to the provider.
            Assert.True(await this.Client.ReplaceEntityAsync("Project", "Variable", id, entity));
            Assert.Equal("Pressure", (string)(await this.Client.ReadEntityAsync<JObject>("Project", "Variable", id))["Name"]);
            Assert.Equal(new[] { entity }, (await this.Client.ReadEntitiesAsync<JObject>("Project", "Variable")).Results);
            Assert.True(await this.Client.DeleteEntityAsync("Project", "Variable", id));
            // A second delete finds nothing; the 404 reaches the client as false, not as an
            // exception.
            Assert.False(await this.Client.DeleteEntityAsync("Project", "Variable", id));
        }

        [Fact]
        public async Task UploadsAndDownloadsAFile()
        {
            // 300000 bytes, each i modulo 256, need several 81920-byte chunks, so progress is
            // reported more than once.
            var bytes = Enumerable.Range(0, 300000).Select(i => (byte)i).ToArray();
            var entity = await this.Client.CreateFileEntityAsync<JObject>("Project", "Document", new MemoryStream(bytes), "plan.bin");
            Assert.Equal("plan.bin", (string)entity["Name"]);
            var reports = new Reports();
            var file = await this.Client.ReadFileEntityAsync("Project", "Document", (string)entity["Id"], reports, CancellationToken.None);
            Assert.Equal(bytes, ((MemoryStream)file).ToArray());
            // The last report is 100 because the final chunk brings the count up to the
            // Content-Length.
            Assert.Equal(100, reports.Last());
        }

        [Fact]
        public async Task PagesEntitiesByTheTypesMaxResults()
        {
            foreach (var name in new[] { "a", "b", "c" })
            {
                await this.Client.CreateEntityAsync("Project", "Variable", new JObject { ["Name"] = name });
            }

            using (var http = new HttpClient())
            {
                // The query asks for 10, but Served caps Variable at 2, so the first page has a
                // and b, a next link and no previous link.
                var first = JsonConvert.DeserializeObject<PagedCollection<JObject>>(await http.GetStringAsync(new Uri(this.Address, "Project/entities/Variable?maxResults=10")));
                Assert.Equal(new[] { "a", "b" }, first.Results.Select(entity => (string)entity["Name"]));
                Assert.Null(first.Previous);
                // Next is an absolute link to startAt 2 and is fetched as it is.
                var second = JsonConvert.DeserializeObject<PagedCollection<JObject>>(await http.GetStringAsync(first.Next));
                Assert.Equal(new[] { "c" }, second.Results.Select(entity => (string)entity["Name"]));
                Assert.NotNull(second.Previous);
                Assert.Null(second.Next);
            }
        }

        /// <summary>
        /// Records each reported percentage in order.
        /// </summary>
        private class Reports : List<int>, IProgress<int>
        {
            public void Report(int value)
            {
                this.Add(value);
            }
        }
    }
}
