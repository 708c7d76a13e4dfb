namespace JaldeMex.CitectIDE.Asb.Web.CommonV1
{
    using System;

    /// <summary>
    /// Represents an entity definition.
    /// </summary>
    public class EntityDefinition
    {
        /// <summary>
        /// The name of the entity definition.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// The type of the entity definition. 
        /// </summary>
        public Type EntityType
        {
            get;
            set;
        }

        /// <summary>
        /// If this is a file type entity.
        /// </summary>
        public bool IsFile
        {
            // When IsFile is true, entities are created from uploaded files rather than from
            // request objects.
            get;
            set;
        }

        /// <summary>
        /// Count of maximum results when get all entities.
        /// </summary>
        public long MaxResults
        {
            // MaxResults caps how many entities of this type one read returns.
            get;
            set;
        }
    }
}
