namespace JaldeMex.CitectIDE.Asb.Web.BrowseV1
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using JaldeMex.CitectIDE.Asb.Web.CommonV1;

    /// <summary>
    /// Provides browse methods for a given instance.
    /// </summary>
    public interface IBrowseClient
    {
        /// <summary>
        /// Read the metatree hierarchies.
        /// </summary>
        /// <param name="instanceName">
        /// The name of the instance to brose.
        /// </param>
        /// <returns>
        /// Returns a collextion of all the trees.
        /// </returns>
        Task<PagedCollection<Hierarchy>> ReadHierarchiesAsync(string instanceName);

        /// <summary>
        /// Returns a node specified by id.
        /// </summary>
        /// <param name="instanceName">The name of the instance to brose.</param>
        /// <param name="nodeId">The node's id.</param>
        /// <returns>Returns a node.</returns>
        Task<Node> ReadNodeAsync(string instanceName, ulong nodeId);

        /// <summary>
        /// Returns a node's detail information.
        /// </summary>
        /// <param name="instanceName">The name of the instance to brose.</param>
        /// <param name="nodeId">The node's id.</param>
        /// <typeparam name="TEntity">An entity type.</typeparam>
        /// <returns>Returns a node.</returns>
        Task<TEntity> ReadNodeDetailAsync<TEntity>(string instanceName, ulong nodeId);

        /// <summary>
        /// Get entity definitions.
        /// </summary>
        /// <param name="instanceName">The name of the instance.</param>
        /// <returns>Returns a collction of entity definitions.</returns>
        Task<PagedCollection<EntityDefinition>> ReadEntityTypesAsync(string instanceName);

        /// <summary>
        /// Get all entities of special type.
        /// </summary>
        /// <param name="instanceName">The name of the instance.</param>
        /// <param name="entityType">Entity type name.</param>
        /// <typeparam name="TEntity">Entity type.</typeparam>
        /// <returns>Returns a collection contains the entities.</returns>
        Task<PagedCollection<TEntity>> ReadEntitiesAsync<TEntity>(string instanceName, string entityType);

        /// <summary>
        /// Create a new entity.
        /// </summary>
        /// <param name="instanceName">The name of the instance.</param>
        /// <param name="entityType">Entity type name.</param>
        /// <param name="entity">The entitiy object.</param>
        /// <typeparam name="TEntity">Entity type.</typeparam>
        /// <returns>Returns the created entity. The entitity id is filled with the real value if success.</returns>
        Task<TEntity> CreateEntityAsync<TEntity>(string instanceName, string entityType, TEntity entity);

        /// <summary>
        /// Replace an existing entity.
        /// </summary>
        /// <param name="instanceName">The name of the instance.</param>
        /// <param name="entityType">Entity type name.</param>
        /// <param name="entityId">The entity id.</param>
        /// <param name="entity">The entitiy object.</param>
        /// <typeparam name="TEntity">Entity type.</typeparam>
        /// <returns>Return if replace success.</returns>
        Task<bool> ReplaceEntityAsync<TEntity>(string instanceName, string entityType, string entityId, TEntity entity);

        /// <summary>
        /// Create a new file entity.
        /// </summary>
        /// <param name="instanceName">The name of the instance.</param>
        /// <param name="entityType">Entity type name.</param>
        /// <param name="entityStream">The entity stream.</param>
        /// <param name="fileName">A file name.</param>
        /// <typeparam name="TEntity">Entity type.</typeparam>
        /// <returns>Returns the created entity. The entitity id is filled with the real value if success.</returns>
        Task<TEntity> CreateFileEntityAsync<TEntity>(string instanceName, string entityType, Stream entityStream, string fileName);

        /// <summary>
        /// Get some entity specified by it's uniquie identification.
        /// </summary>
        /// <param name="instanceName">The name of the instance.</param>
        /// <param name="entityType">The entity type name.</param>
        /// <param name="entityId">The entitiy id.</param>
        /// <typeparam name="TEntity">Entity type.</typeparam>
        /// <returns>Returns an entity..</returns>
        Task<TEntity> ReadEntityAsync<TEntity>(string instanceName, string entityType, string entityId);

        /// <summary>
        /// Get a file entity.
        /// </summary>
        /// <param name="instanceName">The name of the instance.</param>
        /// <param name="entityType">The entity type name.</param>
        /// <param name="entityId">The entitiy id.</param>
        /// <param name="progress">A Progress object to Report the progress.</param>
        /// <param name="ct">A cancel token.</param>
        /// <returns>Return file stream.</returns>
        Task<Stream> ReadFileEntityAsync(string instanceName, string entityType, string entityId, IProgress<int> progress, CancellationToken ct);

        /// <summary>
        /// Delete some entity specified by it's uniquie identification.
        /// </summary>
        /// <param name="instanceName">The name of the instance.</param>
        /// <param name="entityType">The entity type name.</param>
        /// <param name="entityId">The entitiy id.</param>
        /// <returns>Returns true if delete success otherwise false.</returns>
        Task<bool> DeleteEntityAsync(string instanceName, string entityType, string entityId);
    }
}
