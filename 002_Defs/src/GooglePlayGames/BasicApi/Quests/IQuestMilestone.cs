namespace GooglePlayGames.BasicApi.Quests
{
    /// <summary>
    /// Milestone state.
    /// </summary>
    public enum MilestoneState
    {
        /// <summary>
        /// The milestone has not been started.
        /// </summary>
        NotStarted = 1,

        /// <summary>
        /// The milestone has been started, but is not completed.
        /// </summary>
        NotCompleted = 2,

        /// <summary>
        /// The milestone is completed but the completion
        /// reward has not yet been claimed.
        /// </summary>
        CompletedNotClaimed = 3,

        /// <summary>
        /// The milestone has been claimed.
        /// </summary>
        /// <remarks>
        /// Each milestone can only be claimed once.
        /// </remarks>
        Claimed = 4,
    }

    /// <summary>
    /// Represents a Quest Milestone from Google Play Games Services.
    /// </summary>
    public interface IQuestMilestone
    {
        /// <summary>
        /// Gets the id of this milestone.
        /// </summary>
        /// <value>The milestone id.</value>
        string Id { get; }

        /// <summary>
        /// Gets the id of the event associated with this milestone.
        /// </summary>
        /// <remarks>
        /// If the milestone is not associated with an event, this
        /// parameter returns an empty string.
        /// </remarks>
        /// <value>The event id.</value>
        string EventId { get; }

        /// <summary>
        /// Gets the id of the quest that contains this milestone.
        /// </summary>
        /// <value>The parent quest's id.</value>
        string QuestId { get; }

        /// <summary>
        /// Gets the current count associated with this milestone.
        /// </summary>
        /// <value>The current count.</value>
        ulong CurrentCount { get; }

        /// <summary>
        /// Gets the target count associated with this milestone.
        /// </summary>
        /// <value>The target count.</value>
        ulong TargetCount { get; }

        /// <summary>
        /// Gets custom data associated with this milestone.
        /// </summary>
        /// <remarks>
        /// This data is set by the developer at the time the
        /// milestone is created.
        /// </remarks>
        /// <value>The data associated with this milestone.</value>
        byte[] CompletionRewardData { get; }

        /// <summary>
        /// Gets the state of this milestone.
        /// </summary>
        /// <value>The state of the milestone.</value>
        MilestoneState State { get; }
    }

    /// <summary>
    /// Quest state.
    /// </summary>
    public enum QuestState
    {
        /// <summary>
        /// Quests that are upcoming, but cannot yet be accepted.
        /// </summary>
        Upcoming = 1,

        /// <summary>
        /// Quests that are open and available for the player to accept.
        /// </summary>
        Open = 2,

        /// <summary>
        /// Quests that are in progress (have been accepted) by the player.
        /// </summary>
        Accepted = 3,

        /// <summary>
        /// Quests in which the player has completed the quest, but has not
        /// claimed all milestones.
        /// </summary>
        Completed = 4,

        /// <summary>
        /// Quests in which the quest is expired and the player cannot
        /// continue quest-related tasks.
        /// </summary>
        Expired = 5,

        /// <summary>
        /// Quests in which the player has failed the quest. For example,
        /// a quest may result in a failed state when the player fails to
        /// maintain a certain criterion.
        /// </summary>
        Failed = 6,
    }
}
