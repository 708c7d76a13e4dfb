/*
 * Wraps one HttpClient whose base address is the service root. Each browse call becomes a relative
 * path of escaped segments, instance name first, such as Project/entities/Variable/7. Reads and
 * creations throw HttpRequestException through Answer unless the status is a success, and
 * deserialize the JSON body into the asked type. Replace and delete instead report success as a
 * bool, so a 404 comes back as false. File entities go up as a raw body with the name in the
 * query, and come down whole into memory while progress is reported in percent.
 */
namespace JaldeMex.CitectIDE.Asb.Web.BrowseV1
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Net.Http;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using JaldeMex.CitectIDE.Asb.Web.CommonV1;
    using Newtonsoft.Json;

    /// <summary>
    /// Browses the instances of a browse service over HTTP.
    /// </summary>
    public class BrowseClient : IBrowseClient
    {
        private readonly HttpClient http;

        /// <summary>
        /// Initializes a new instance of the <see cref="BrowseClient"/> class.
        /// </summary>
        /// <param name="baseAddress">The service's base address, ending with a slash.</param>
        public BrowseClient(Uri baseAddress)
        {
            // The paths built below are relative and have no leading slash, so they resolve under
            // the base address only if it ends with a slash; without one, its last segment would
            // be replaced.
            this.http = new HttpClient { BaseAddress = baseAddress };
        }

        /// <inheritdoc />
        public Task<PagedCollection<Hierarchy>> ReadHierarchiesAsync(string instanceName)
        {
            return this.ReadAsync<PagedCollection<Hierarchy>>(instanceName, "hierarchies");
        }

        /// <inheritdoc />
        public Task<Node> ReadNodeAsync(string instanceName, ulong nodeId)
        {
            // The id goes into the path in decimal, which the service reads back with ulong.Parse.
            return this.ReadAsync<Node>(instanceName, "nodes", nodeId.ToString());
        }

        /// <inheritdoc />
        public Task<TEntity> ReadNodeDetailAsync<TEntity>(string instanceName, ulong nodeId)
        {
            return this.ReadAsync<TEntity>(instanceName, "nodes", nodeId.ToString(), "detail");
        }

        /// <inheritdoc />
        public Task<PagedCollection<EntityDefinition>> ReadEntityTypesAsync(string instanceName)
        {
            return this.ReadAsync<PagedCollection<EntityDefinition>>(instanceName, "entitytypes");
        }

        /// <inheritdoc />
        public Task<PagedCollection<TEntity>> ReadEntitiesAsync<TEntity>(string instanceName, string entityType)
        {
            return this.ReadAsync<PagedCollection<TEntity>>(instanceName, "entities", entityType);
        }

        /// <inheritdoc />
        public async Task<TEntity> CreateEntityAsync<TEntity>(string instanceName, string entityType, TEntity entity)
        {
            // The answer is the created entity as the service returns it, for instance with the Id
            // the provider assigned.
            return await Answer<TEntity>(await this.http.PostAsync(PathOf(instanceName, "entities", entityType), Json(entity)));
        }

        /// <inheritdoc />
        public async Task<bool> ReplaceEntityAsync<TEntity>(string instanceName, string entityType, string entityId, TEntity entity)
        {
            // Only the status is read: any failure status, including 404 for an unknown entity,
            // gives false rather than an exception.
            return (await this.http.PutAsync(PathOf(instanceName, "entities", entityType, entityId), Json(entity))).IsSuccessStatusCode;
        }

        /// <inheritdoc />
        public async Task<TEntity> CreateFileEntityAsync<TEntity>(string instanceName, string entityType, Stream entityStream, string fileName)
        {
            // The file name travels in the escaped query because the body carries only the
            // stream's raw bytes.
            var path = PathOf(instanceName, "entities", entityType) + "?fileName=" + Uri.EscapeDataString(fileName);
            return await Answer<TEntity>(await this.http.PostAsync(path, new StreamContent(entityStream)));
        }

        /// <inheritdoc />
        public Task<TEntity> ReadEntityAsync<TEntity>(string instanceName, string entityType, string entityId)
        {
            return this.ReadAsync<TEntity>(instanceName, "entities", entityType, entityId);
        }

        /// <inheritdoc />
        public async Task<Stream> ReadFileEntityAsync(string instanceName, string entityType, string entityId, IProgress<int> progress, CancellationToken ct)
        {
            var path = PathOf(instanceName, "entities", entityType, entityId);
            // ResponseHeadersRead returns once the headers arrive, so the body is read in chunks
            // below and progress can be reported while it downloads.
            using (var response = await this.http.GetAsync(path, HttpCompletionOption.ResponseHeadersRead, ct))
            {
                response.EnsureSuccessStatusCode();
                // Value needs a Content-Length header and throws without one; the service sets it
                // from the stream's length.
                var length = response.Content.Headers.ContentLength.Value;
                var result = new MemoryStream();
                using (var body = await response.Content.ReadAsStreamAsync(ct))
                {
                    var buffer = new byte[81920];
                    int read;
                    while ((read = await body.ReadAsync(buffer, 0, buffer.Length, ct)) > 0)
                    {
                        result.Write(buffer, 0, read);
                        // The percentage is computed in long before the cast. A 300000-byte file
                        // gives 8192000 / 300000 = 27 after its first 81920-byte chunk and 100
                        // after the last. Progress is called for every chunk, so it must be given.
                        progress.Report((int)(100 * result.Length / length));
                    }
                }

                // Rewinds the buffered copy so the caller reads from the first byte; this stream
                // outlives the response disposed just after.
                result.Position = 0;
                return result;
            }
        }

        /// <inheritdoc />
        public async Task<bool> DeleteEntityAsync(string instanceName, string entityType, string entityId)
        {
            // As with replace, a 404 for an entity that is not there comes back as false.
            return (await this.http.DeleteAsync(PathOf(instanceName, "entities", entityType, entityId))).IsSuccessStatusCode;
        }

        private static string PathOf(params string[] parts)
        {
            // Each part is escaped on its own, so a slash or question mark inside an id or name
            // cannot become a separator or start a query.
            return string.Join("/", parts.Select(Uri.EscapeDataString));
        }

        private static StringContent Json(object entity)
        {
            return new StringContent(JsonConvert.SerializeObject(entity), Encoding.UTF8, "application/json");
        }

        private static async Task<T> Answer<T>(HttpResponseMessage response)
        {
            response.EnsureSuccessStatusCode();
            // A failure status throws HttpRequestException, carrying the status code, before the
            // body is read.
            return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }

        private async Task<T> ReadAsync<T>(params string[] parts)
        {
            return await Answer<T>(await this.http.GetAsync(PathOf(parts)));
        }
    }
}
