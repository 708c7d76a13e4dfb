namespace JaldeMex.CitectIDE.Asb.Browse.ProviderV1
{
    using System;
    using System.Collections.Generic;
    using JaldeMex.CitectIDE.Asb.Core.Model;
    using JaldeMex.CitectIDE.Asb.Web.CommonV1;

    /// <summary>
    /// A provider that exposes the position of a node in a hierarchy of nodes
    /// With the aid of this position and the information available in the node
    /// further details about the node can be obtained.
    /// </summary>
    public interface IBrowseProvider : IDisposable
    {
        /// <summary>
        /// Get all entity definitions.
        /// </summary>
        /// <returns>Returns a collection of entity definitions.</returns>
        IReadOnlyCollection<EntityDefinition> GetEntityDefinitions();

        /// <summary>
        /// Get all metadata trees hierarchies.
        /// </summary>
        /// <returns>Returns a collection of hierarchies. </returns>
        IReadOnlyCollection<Hierarchy> GetHierarchies();

        /// <summary>
        /// Get a metadata tree node specified by it's uniquie identification.
        /// </summary>
        /// <param name="id">Node's unique identification.</param>
        /// <param name="fillUserData">Fill the user data for the node.</param>
        /// <param name="allDescendants">If gets all the descendants.</param>
        /// <returns>Returns a node.</returns>
        Node GetNode(ulong id, bool fillUserData, bool allDescendants);

        /// <summary>
        /// Get the details information for specified node.
        /// </summary>
        /// <param name="id">The node identification.</param>
        /// <param name="fillUserData">Fill the entity's user data.</param>
        /// <returns>Returns the detail of the node specified by it's id.</returns>
        object GetNodeDetail(ulong id, bool fillUserData);

        /// <summary>
        /// Get all entities of special type.
        /// </summary>
        /// <param name="entityTypeName">Entity type name.</param>
        /// <param name="filterOptions">Filter conditions.</param>
        /// <returns>Returns a collection contains all entities of the special type.</returns>
        IReadOnlyCollection<object> GetEntities(string entityTypeName, IFilterOptions filterOptions);

        /// <summary>
        /// Get some entity specified by it's uniquie identification.
        /// </summary>
        /// <param name="entityTypeName">The entity type name.</param>
        /// <param name="id">The entitiy id.</param>
        /// <returns>Returns an entity..</returns>
        object GetEntity(string entityTypeName, string id);

        /// <summary>
        /// Create an entity.
        /// </summary>
        /// <param name="entityTypeName">Entity type name.</param>
        /// <param name="requestEntity">Request entity to create.</param>
        /// <returns>Returns a string describing the created entity.</returns>
        string CreateEntity(string entityTypeName, object requestEntity);

        /// <summary>
        /// Replace an entity.
        /// </summary>
        /// <param name="entityTypeName">Entity type name.</param>
        /// <param name="requestEntity">Request entity to replace.</param>
        /// <returns>Returns true if replaced successfully otherwise false.</returns>
        bool ReplaceEntity(string entityTypeName, object requestEntity);

        /// <summary>
        /// Create an file entity.
        /// </summary>
        /// <param name="entityTypeName">Entity type name.</param>
        /// <param name="tempFileName">Temp file name.</param>
        /// <param name="fileName">File name.</param>
        /// <returns>Returns a string describing the created file entity.</returns>
        string CreateFileEntity(string entityTypeName, string tempFileName, string fileName);

        /// <summary>
        /// Delete an entity.
        /// </summary>
        /// <param name="entityTypeName">Entity type name.</param>
        /// <param name="id">Entity id.</param>
        /// <returns>Returns true if deleted successfully otherwise false.</returns>
        bool DeleteEntity(string entityTypeName, string id);

        /// <summary>
        /// Get the file upload folder.
        /// </summary>
        /// <param name="entityTypeName">Entity type name.</param>
        /// <returns>Returns the file upload folder.</returns>
        string GetFileUploadLocation(string entityTypeName);
    }
}
