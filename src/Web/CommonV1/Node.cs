namespace JaldeMex.CitectIDE.Asb.Web.CommonV1
{
    using System.Collections.Generic;

    /// <summary>
    /// Class which represents an individual node in a hierarchy
    /// </summary>
    public class Node
    {
        /// <summary>
        /// Node indentifier in the context of the current hierarchy
        /// </summary>
        public ulong Id
        {
            // Id is only unique within one hierarchy, so pair it with the hierarchy when comparing
            // nodes across trees.
            get;
            set;
        }

        /// <summary>
        /// The display name of the node
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// The internal unique name of this node.
        /// </summary>
        public string UniqueName
        {
            get;
            set;
        }

        /// <summary>
        /// Child nodes
        /// </summary>
        public IList<Node> Children
        {
            // Children may be left null when descendants were not requested, so callers should
            // check before walking the tree.
            get;
            set;
        }

        /// <summary>
        /// The entity type name of this node.
        /// </summary>
        public string EntityType
        {
            get;
            set;
        }

        /// <summary>
        /// The referenced entity of this node.
        /// </summary>
        public object Entity
        {
            // Entity and DynamicEntity carry the same detail in two forms; keep them in step when
            // setting either.
            get;
            set;
        }

        /// <summary>
        /// The detail information
        /// </summary>
        /// <remarks>
        ///  It is same as Entity' detail but transmited in dynamic object.
        /// </remarks>
        public object DynamicEntity
        {
            get;
            set;
        }
    }
}
