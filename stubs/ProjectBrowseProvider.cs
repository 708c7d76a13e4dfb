// Stand-in for the data host: the program that owns an instance's project data and hands its
// IBrowseProvider to the browse service. It holds the entities in memory as JObject, the file
// entities' files in a folder, and one hierarchy of nodes over them.
namespace JaldeMex.CitectIDE.Asb.Stubs
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using JaldeMex.CitectIDE.Asb.Browse.ProviderV1;
    using JaldeMex.CitectIDE.Asb.Core.Model;
    using JaldeMex.CitectIDE.Asb.Web.CommonV1;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// The stand-in's provider of one instance's project data.
    /// </summary>
    public class ProjectBrowseProvider : IBrowseProvider
    {
        private readonly string uploadFolder;

        private readonly EntityDefinition[] definitions;

        private readonly Hierarchy hierarchy;

        private readonly Dictionary<ulong, Node> nodes = new Dictionary<ulong, Node>();

        private readonly Dictionary<ulong, JObject> entities = new Dictionary<ulong, JObject>();

        private ulong lastId;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectBrowseProvider"/> class.
        /// </summary>
        /// <param name="uploadFolder">The folder of the file entities' files.</param>
        /// <param name="definitions">The entity definitions.</param>
        public ProjectBrowseProvider(string uploadFolder, params EntityDefinition[] definitions)
        {
            this.uploadFolder = uploadFolder;
            this.definitions = definitions;
            this.hierarchy = new Hierarchy { Name = "Project", RootNode = this.Add(null, "Project", null) };
            foreach (var definition in definitions)
            {
                this.Add(this.hierarchy.RootNode, definition.Name, null);
            }
        }

        /// <inheritdoc />
        public IReadOnlyCollection<EntityDefinition> GetEntityDefinitions()
        {
            return this.definitions;
        }

        /// <inheritdoc />
        public IReadOnlyCollection<Hierarchy> GetHierarchies()
        {
            return new[] { this.hierarchy };
        }

        /// <inheritdoc />
        public Node GetNode(ulong id, bool fillUserData, bool allDescendants)
        {
            return this.nodes.TryGetValue(id, out var node) ? this.Copy(node, fillUserData, allDescendants, true) : null;
        }

        /// <inheritdoc />
        public object GetNodeDetail(ulong id, bool fillUserData)
        {
            return this.entities.GetValueOrDefault(id);
        }

        /// <inheritdoc />
        public IReadOnlyCollection<object> GetEntities(string entityTypeName, IFilterOptions filterOptions)
        {
            var found = this.TypeNode(entityTypeName).Children.Select(node => this.entities[node.Id]);
            foreach (var term in filterOptions.Filter?.Split(" AND ") ?? new string[0])
            {
                var pair = term.Split('=', 2);
                var value = pair[1].Trim().Trim('\'', '"');
                found = found.Where(entity => entity.SelectToken(pair[0].Trim())?.ToString() is string text
                    && (value.EndsWith("*") ? text.StartsWith(value.TrimEnd('*')) : text == value));
            }

            foreach (var key in filterOptions.OrderBy?.Split(',').Reverse() ?? new string[0])
            {
                var words = key.Trim().Split(' ');
                found = words.Length > 1 && words[1] == "desc"
                    ? found.OrderByDescending(entity => entity.SelectToken(words[0]) as JValue)
                    : found.OrderBy(entity => entity.SelectToken(words[0]) as JValue);
            }

            found = found.Skip((int)(filterOptions.StartAt ?? 0)).Take((int)(filterOptions.MaxResults ?? int.MaxValue));
            if (filterOptions.Fields != null)
            {
                found = found.Select(entity => Keep(entity, filterOptions.Fields));
            }

            return found.ToList<object>();
        }

        /// <inheritdoc />
        public object GetEntity(string entityTypeName, string id)
        {
            var node = this.Find(entityTypeName, id);
            if (node == null)
            {
                return null;
            }

            return this.IsFile(entityTypeName) ? File.OpenRead(this.FilePath(entityTypeName, id)) : this.entities[node.Id];
        }

        /// <inheritdoc />
        public string CreateEntity(string entityTypeName, object requestEntity)
        {
            var entity = (JObject)requestEntity;
            var node = this.Add(this.TypeNode(entityTypeName), (string)entity["Name"], entityTypeName);
            entity["Id"] = node.Id.ToString();
            this.entities[node.Id] = entity;
            return entity.ToString(Formatting.None);
        }

        /// <inheritdoc />
        public bool ReplaceEntity(string entityTypeName, object requestEntity)
        {
            var entity = (JObject)requestEntity;
            var node = this.Find(entityTypeName, (string)entity["Id"]);
            if (node == null)
            {
                return false;
            }

            node.Name = (string)entity["Name"];
            this.entities[node.Id] = entity;
            return true;
        }

        /// <inheritdoc />
        public string CreateFileEntity(string entityTypeName, string tempFileName, string fileName)
        {
            var entity = new JObject { ["Name"] = fileName };
            var answer = this.CreateEntity(entityTypeName, entity);
            File.Move(tempFileName, this.FilePath(entityTypeName, (string)entity["Id"]));
            return answer;
        }

        /// <inheritdoc />
        public bool DeleteEntity(string entityTypeName, string id)
        {
            var node = this.Find(entityTypeName, id);
            if (node == null)
            {
                return false;
            }

            this.TypeNode(entityTypeName).Children.Remove(node);
            this.nodes.Remove(node.Id);
            this.entities.Remove(node.Id);
            if (this.IsFile(entityTypeName))
            {
                File.Delete(this.FilePath(entityTypeName, id));
            }

            return true;
        }

        /// <inheritdoc />
        public string GetFileUploadLocation(string entityTypeName)
        {
            return Directory.CreateDirectory(Path.Combine(this.uploadFolder, entityTypeName)).FullName;
        }

        /// <inheritdoc />
        public void Dispose()
        {
        }

        private static JObject Keep(JObject entity, IEnumerable<string> fields)
        {
            var kept = (JObject)entity.DeepClone();
            foreach (var property in kept.Descendants().OfType<JProperty>().ToList())
            {
                if (!fields.Any(field => (field + ".").StartsWith(property.Path + ".") || property.Path.StartsWith(field + ".")))
                {
                    property.Remove();
                }
            }

            return kept;
        }

        private Node Add(Node parent, string name, string entityType)
        {
            var node = new Node { Id = ++this.lastId, Name = name, EntityType = entityType, Children = new List<Node>() };
            this.nodes[node.Id] = node;
            parent?.Children.Add(node);
            return node;
        }

        private Node Copy(Node node, bool fillUserData, bool allDescendants, bool withChildren)
        {
            var entity = fillUserData ? this.entities.GetValueOrDefault(node.Id) : null;
            return new Node
            {
                Id = node.Id,
                Name = node.Name,
                UniqueName = node.UniqueName,
                EntityType = node.EntityType,
                Entity = entity,
                DynamicEntity = entity,
                Children = withChildren ? node.Children.Select(child => this.Copy(child, fillUserData, allDescendants, allDescendants)).ToList() : null,
            };
        }

        private Node TypeNode(string entityTypeName)
        {
            return this.hierarchy.RootNode.Children.First(node => node.Name == entityTypeName);
        }

        private Node Find(string entityTypeName, string id)
        {
            return ulong.TryParse(id, out var key) && this.nodes.TryGetValue(key, out var node) && node.EntityType == entityTypeName ? node : null;
        }

        private bool IsFile(string entityTypeName)
        {
            return this.definitions.First(definition => definition.Name == entityTypeName).IsFile;
        }

        private string FilePath(string entityTypeName, string id)
        {
            return Path.Combine(this.GetFileUploadLocation(entityTypeName), id);
        }
    }
}
