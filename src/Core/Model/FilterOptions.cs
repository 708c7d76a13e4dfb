namespace JaldeMex.CitectIDE.Asb.Core.Model
{
    using System.Collections.Generic;

    /// <summary>
    /// Filter options, filled from the query of a request.
    /// </summary>
    public class FilterOptions : IFilterOptions
    {
        /// <inheritdoc />
        public long? MaxResults
        {
            get;
            set;
        }

        /// <inheritdoc />
        public long? StartAt
        {
            get;
            set;
        }

        /// <inheritdoc />
        public string Filter
        {
            get;
            set;
        }

        /// <inheritdoc />
        public string OrderBy
        {
            get;
            set;
        }

        /// <inheritdoc />
        public IEnumerable<string> Fields
        {
            get;
            set;
        }
    }
}
