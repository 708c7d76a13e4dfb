using System.Collections.Generic;

namespace JaldeMex.CitectIDE.Asb.Core.Model
{
    /// <summary>
    /// Represents filter options.
    /// </summary>
    public interface IFilterOptions
    {
        /// <summary>
        /// Count of maximum results when get all entities.
        /// </summary>
        long? MaxResults { get; }

        /// <summary>
        /// Zero-based start index.
        /// </summary>
        long? StartAt { get; }

        /// <summary>
        /// Represents the filter components.
        /// For example, "age = 10 AND weight = 10" or "name = 'abc*' AND age = 10".
        /// </summary>
        string Filter { get; }

        /// <summary>
        /// Represents the order components.
        /// For example, "age desc" or "title, width desc".
        /// </summary>
        string OrderBy { get; }

        /// <summary>
        /// Represents an json path array.
        /// For the example, ["title", "time.created", "stats.downloads"]
        /// </summary>
        IEnumerable<string> Fields { get; }
    }
}
