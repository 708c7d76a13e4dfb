namespace JaldeMex.CitectIDE.Asb.Web.CommonV1
{
    /// <summary>
    /// Represents a hierarchy which has it's own name space for it's nodes.
    /// </summary>
    public class Hierarchy
    {
        /// <summary>
        /// The hierarchy's name.
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// The hierarchy's name space.
        /// </summary>
        public string Namespace
        {
            get;
            set;
        }

        /// <summary>
        /// Hierarchy's root node. It is used in deep copy mode.
        /// </summary>
        public Node RootNode
        {
            // RootNode is filled only in deep copy mode and may otherwise be null.
            get;
            set;
        }
    }
}
