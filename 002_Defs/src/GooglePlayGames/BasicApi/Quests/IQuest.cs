namespace GooglePlayGames.BasicApi.Quests
{
    using System;

    /// <summary>
    /// Represents a Quest in Play Games Services.
    /// </summary>
    public interface IQuest
    {
        /// <summary>
        /// Gets the id of the quest.
        /// </summary>
        /// <value>The quest id.</value>
        string Id { get; }

        /// <summary>
        /// Gets the name of the quest.
        /// </summary>
        /// <value>The quest's name.</value>
        string Name { get; }

        /// <summary>
        /// Gets the description of the quest.
        /// </summary>
        /// <value>The quest's description.</value>
        string Description { get; }

        /// <summary>
        /// Gets the URL to the quest's banner image.
        /// </summary>
        /// <value>The banner URL.</value>
        string BannerUrl { get; }

        /// <summary>
        /// Gets the URL to the quest's icon image.
        /// </summary>
        /// <value>The icon URL.</value>
        string IconUrl { get; }

        /// <summary>
        /// Gets the start time of the quest.
        /// </summary>
        /// <value>The start time of the quest.</value>
        DateTime StartTime { get; }

        /// <summary>
        /// Gets the expiration time of the quest.
        /// </summary>
        /// <value>The expiration time.</value>
        DateTime ExpirationTime { get; }

        /// <summary>
        /// Gets the time that the player accepted the quest.
        /// </summary>
        /// <value>The time the player accepted the quest (or
        /// <c>null</c> if the player has not accepted the quest).</value>
        DateTime? AcceptedTime { get; }

        /// <summary>
        /// Gets the milestone corresponding to the current state
        /// of the quest.
        /// </summary>
        /// <remarks>
        /// Certain qquest operations take a milestone as a parameter.
        /// This method offers a convenient way to obtain an
        /// <see cref="IQuestMilestone"/> object representing the
        /// current milestone for this quest.
        /// </remarks>
        /// <value>The milestone.</value>
        IQuestMilestone Milestone { get; }

        /// <summary>
        /// Gets the state of the quest.
        /// </summary>
        /// <value>The state.</value>
        QuestState State { get; }
    }
}
