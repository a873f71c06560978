namespace Nordator.Mobile.SmartMeasure.Data
{
    /// <summary>
    /// Load combines the other two steps, loading the list and then its sub lists.
    /// </summary>
    public interface IDatabaseList
    {
        /// <summary>
        /// Load this list completely.
        /// </summary>
        void Load ();

        /// <summary>
        /// Load only this list, not the sublists
        /// </summary>
        void LoadMainList();

        /// <summary>
        /// Load only the Sublists
        /// </summary>
        void LoadSubLists();
    }

    public enum ProjectState
    {
        None,
        Changed,
        Deleted,
        New,
        Updating,
        Added,
        Closed
    }

    public enum PositionState
    {
        None,
        New,
        Changed,
        HasChanges,
        Added,
        Updated,
        Closed,
        Measurement
    }

}
