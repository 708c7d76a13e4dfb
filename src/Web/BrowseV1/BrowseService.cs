/*
 * Listens with HttpListener at one prefix and routes each request by its path segments and HTTP
 * method to the provider registered under the first segment. Start launches an accept loop that
 * hands each request to the thread pool, so provider calls can run at the same time. Answer
 * returns a plain object that Serve maps to the response: null or false gives 404, true an empty
 * 200, a Stream its bytes, and anything else JSON; an exception gives 500. Dispose closes the
 * listener and disposes every provider, so the service owns them.
 */
namespace JaldeMex.CitectIDE.Asb.Web.BrowseV1
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Threading.Tasks;
    using System.Web;
    using JaldeMex.CitectIDE.Asb.Browse.ProviderV1;
    using JaldeMex.CitectIDE.Asb.Core.Model;
    using JaldeMex.CitectIDE.Asb.Web.CommonV1;
    using Newtonsoft.Json;

    /// <summary>
    /// Serves the browse operations of each named instance's provider over HTTP.
    /// </summary>
    public class BrowseService : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();

        private readonly string basePath;

        private readonly IDictionary<string, IBrowseProvider> providers;

        /// <summary>
        /// Initializes a new instance of the <see cref="BrowseService"/> class.
        /// </summary>
        /// <param name="baseAddress">The address to serve at, ending with a slash.</param>
        /// <param name="providers">The providers by instance name.</param>
        public BrowseService(string baseAddress, IDictionary<string, IBrowseProvider> providers)
        {
            this.listener.Prefixes.Add(baseAddress);
            this.basePath = new Uri(baseAddress).AbsolutePath;
            this.providers = providers;
        }

        /// <summary>
        /// Starts listening for requests.
        /// </summary>
        public void Start()
        {
            this.listener.Start();
            // The accept loop's task is discarded, so Start returns at once while the loop keeps
            // running.
            _ = this.Listen();
        }

        /// <summary>
        /// Stops listening and disposes the providers.
        /// </summary>
        public void Dispose()
        {
            this.listener.Close();
            foreach (var provider in this.providers.Values)
            {
                provider.Dispose();
            }
        }

        private static PagedCollection<T> All<T>(IReadOnlyCollection<T> results)
        {
            return new PagedCollection<T>(results, 0, results.Count, null, null);
        }

        private static PagedCollection<object> Page(HttpListenerRequest request, IBrowseProvider provider, EntityDefinition definition)
        {
            var query = request.QueryString;
            var startAt = long.Parse(query["startAt"] ?? "0");
            // The type's MaxResults caps the page size: with a cap of 2, a query asking for 10
            // still gets 2. A startAt or maxResults that is not a number makes Parse throw, which
            // Serve turns into a 500.
            var maxResults = Math.Min(long.Parse(query["maxResults"] ?? definition.MaxResults.ToString()), definition.MaxResults);
            var options = new FilterOptions
            {
                StartAt = startAt,
                MaxResults = maxResults,
                Filter = query["filter"],
                OrderBy = query["orderBy"],
                Fields = query["fields"]?.Split(','),
            };
            var results = provider.GetEntities(definition.Name, options);
            // Previous steps back one page but never below 0, and next is offered whenever the
            // page came back full. With three entities and pages of 2, the first page links to
            // startAt 2 and has no previous link. The second page holds one entity, links back to
            // 0 and has no next link.
            return new PagedCollection<object>(
                results,
                startAt,
                maxResults,
                startAt > 0 ? Link(request, Math.Max(0, startAt - maxResults), maxResults) : null,
                results.Count == maxResults ? Link(request, startAt + maxResults, maxResults) : null);
        }

        private static string Link(HttpListenerRequest request, long startAt, long maxResults)
        {
            // Only startAt and maxResults are replaced, so filter, orderBy and fields carry over
            // to the linked page; the link is absolute.
            var query = HttpUtility.ParseQueryString(request.Url.Query);
            query["startAt"] = startAt.ToString();
            query["maxResults"] = maxResults.ToString();
            return request.Url.GetLeftPart(UriPartial.Path) + "?" + query;
        }

        private static object Read(HttpListenerRequest request, EntityDefinition definition)
        {
            // The whole body is deserialized into the definition's EntityType, so a body of the
            // wrong shape throws and ends as a 500.
            return JsonConvert.DeserializeObject(new StreamReader(request.InputStream).ReadToEnd(), definition.EntityType);
        }

        private static bool Flag(HttpListenerRequest request, string name)
        {
            // A missing or unparsable value counts as false.
            return bool.TryParse(request.QueryString[name], out var flag) && flag;
        }

        private static void Write(HttpListenerResponse response, byte[] bytes)
        {
            // The length is set before any byte is written, as HttpListener fixes the headers once
            // the body starts.
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private async Task Listen()
        {
            while (true)
            {
                var context = await this.listener.GetContextAsync();
                // Serve runs on the thread pool so a slow request does not hold up accepting the
                // next one.
                _ = Task.Run(() => this.Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var answer = this.Answer(context.Request);
                if (answer == null || answer is false)
                {
                    response.StatusCode = 404;
                }
                else if (answer is Stream stream)
                {
                    using (stream)
                    {
                        // A Stream answer is a file entity. Its Length becomes the content length,
                        // so the stream must be able to report it, and it is disposed after the
                        // copy.
                        response.ContentLength64 = stream.Length;
                        stream.CopyTo(response.OutputStream);
                    }
                }
                else if (!(answer is true))
                {
                    response.ContentType = "application/json";
                    // A byte array already holds the provider's JSON text and is sent as is;
                    // serializing it again would turn it into a JSON string.
                    Write(response, answer as byte[] ?? Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(answer)));
                }
            }
            catch (Exception e)
            {
                // Any failure in routing, parsing or the provider becomes a 500 whose body is the
                // exception's message.
                response.StatusCode = 500;
                Write(response, Encoding.UTF8.GetBytes(e.Message));
            }
            finally
            {
                response.Close();
            }
        }

        private object Answer(HttpListenerRequest request)
        {
            // For example, /Project/entities/Variable/7 under base path "/" gives Project,
            // entities, Variable, 7, each unescaped. A trailing slash adds an empty part, so no
            // route below matches and the answer is 404.
            var parts = request.Url.AbsolutePath.Substring(this.basePath.Length).Split('/').Select(Uri.UnescapeDataString).ToArray();
            if (parts.Length < 2 || !this.providers.TryGetValue(parts[0], out var provider))
            {
                return null;
            }

            // An unknown type leaves the definition null, so the last tuple item is false, no
            // entity case matches, and the request falls to 404.
            var definition = parts[1] == "entities" && parts.Length > 2 ? provider.GetEntityDefinitions().FirstOrDefault(d => d.Name == parts[2]) : null;
            // Cases are tried in order, so the file-upload case must stay ahead of the plain POST:
            // a POST to a non-file type fails its guard and falls to the next case.
            switch ((request.HttpMethod, parts[1], parts.Length, definition != null))
            {
                case ("GET", "entitytypes", 2, _):
                    return All(provider.GetEntityDefinitions());
                case ("GET", "hierarchies", 2, _):
                    return All(provider.GetHierarchies());
                case ("GET", "nodes", 3, _):
                    // A node id that is not a number makes ulong.Parse throw and ends in a 500; an
                    // unknown id gives a null node and so 404.
                    return provider.GetNode(ulong.Parse(parts[2]), Flag(request, "fillUserData"), Flag(request, "allDescendants"));
                case ("GET", "nodes", 4, _) when parts[3] == "detail":
                    return provider.GetNodeDetail(ulong.Parse(parts[2]), Flag(request, "fillUserData"));
                case ("GET", "entities", 3, true):
                    return Page(request, provider, definition);
                case ("GET", "entities", 4, true):
                    return provider.GetEntity(definition.Name, parts[3]);
                case ("POST", "entities", 3, true) when definition.IsFile:
                    var tempFileName = Path.Combine(provider.GetFileUploadLocation(definition.Name), Path.GetRandomFileName());
                    using (var file = File.Create(tempFileName))
                    {
                        request.InputStream.CopyTo(file);
                    }

                    // The using block has already closed the uploaded file, so the provider can
                    // move it. fileName is null when the query has none.
                    return Encoding.UTF8.GetBytes(provider.CreateFileEntity(definition.Name, tempFileName, request.QueryString["fileName"]));
                case ("POST", "entities", 3, true):
                    return Encoding.UTF8.GetBytes(provider.CreateEntity(definition.Name, Read(request, definition)));
                case ("PUT", "entities", 4, true):
                    // Only the body is passed on, not the id in the path, so the provider must
                    // find the entity from what the body carries.
                    return provider.ReplaceEntity(definition.Name, Read(request, definition));
                case ("DELETE", "entities", 4, true):
                    return provider.DeleteEntity(definition.Name, parts[3]);
                default:
                    return null;
            }
        }
    }
}
