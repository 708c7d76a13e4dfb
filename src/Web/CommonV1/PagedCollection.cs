namespace JaldeMex.CitectIDE.Asb.Web.CommonV1
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a collection which can be displayed page by page
    /// </summary>
    /// <typeparam name="T">Type of collection</typeparam>
    public class PagedCollection<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PagedCollection{T}"/> class.
        /// </summary>
        /// <param name="results">
        /// The results.
        /// </param>
        /// <param name="startAt">
        /// The start At.
        /// </param>
        /// <param name="maxResults">
        /// The max Results.
        /// </param>
        /// <param name="previousLink">
        /// The previous Link.
        /// </param>
        /// <param name="nextLink">
        /// The next Link.
        /// </param>
        public PagedCollection(IReadOnlyCollection<T> results, long startAt, long maxResults, string previousLink, string nextLink)
        {
            // Only the results list is checked; a missing page of results must fail here rather
            // than later, while null links are allowed and mark the first or last page.
            if (results == null)
            {
                throw new ArgumentNullException("results");
            }

            // The collection is stored as given, not copied, so later changes to the caller's
            // collection show through this page.
            this.Results = results;
            // StartAt is the zero-based index of the first item, so with 25 items per page the
            // third page starts at 50.
            this.StartAt = startAt;
            // MaxResults is the page size limit, not the number of items returned; the last page
            // may hold fewer items.
            this.MaxResults = maxResults;
            this.Previous = previousLink;
            this.Next = nextLink;
        }

        /// <summary>
        /// Gets the index of the current first element
        /// </summary>
        public long StartAt
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the maximum number of allowed items per page
        /// </summary>
        public long MaxResults
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the link to the previous page.  This should be null if this is the first page.
        /// </summary>
        public string Previous
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the link to the next page.  This should be null if this is the last page.
        /// </summary>
        public string Next
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the collection of results
        /// </summary>
        public IReadOnlyCollection<T> Results
        {
            get;
            set;
        }
    }
}
