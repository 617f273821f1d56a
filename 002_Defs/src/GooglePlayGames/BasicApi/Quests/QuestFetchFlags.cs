namespace GooglePlayGames.BasicApi.Quests
{
    using System;

    /// <summary>
    /// Options for fetching the list of quests.
    /// </summary>
    [Flags]
    public enum QuestFetchFlags
    {
        /// <summary>
        /// Fetch upcoming quests.
        /// </summary>
        Upcoming = 1 << 0,

        /// <summary>
        /// Fetch quests that are open for players to accept.
        /// </summary>
        Open = 1 << 1,

        /// <summary>
        /// Fetch quests that the players has accepted, but has
        /// not yet completed.
        /// </summary>
        Accepted = 1 << 2,

        /// <summary>
        /// Fetch quests that the player has completed, including
        /// those that have completed milestones that have not yet
        /// been claimed.
        /// </summary>
        Completed = 1 << 3,

        /// <summary>
        /// Fetch quests that the player has completed but in which
        /// not all milestones have been claimed.
        /// </summary>
        CompletedNotClaimed = 1 << 4,

        /// <summary>
        /// Fetch quests that have expired.
        /// </summary>
        Expired = 1 << 5,

        /// <summary>
        /// Fetch quests that are about to expire.
        /// </summary>
        EndingSoon = 1 << 6,

        /// <summary>
        /// Fetch quests that are in a failed state.
        /// </summary>
        Failed = 1 << 7,

        /// <summary>
        /// The integer with all of the bits set.
        /// </summary>
        All = unchecked((int)-1),
    }
}
