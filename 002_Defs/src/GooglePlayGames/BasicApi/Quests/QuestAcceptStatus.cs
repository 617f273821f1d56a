namespace GooglePlayGames.BasicApi.Quests
{
    /// <summary>
    /// Status codes that may result when accepting a quest. All codes indicate failure
    /// besides Success.
    /// </summary>
    public enum QuestAcceptStatus
    {
        /// <summary>
        /// Accepting the quest was successful.
        /// </summary>
        Success = 0,

        /// <summary>
        /// Accepting the quest failed, because parameters
        /// passed to the accept operation were incorrect.
        /// </summary>
        BadInput = 1,

        /// <summary>
        /// Accepting the quest failed, because of an internal error.
        /// </summary>
        InternalError = 2,

        /// <summary>
        /// Accepting the quest failed because the player is not
        /// logged in.
        /// </summary>
        NotAuthorized = 3,

        /// <summary>
        /// Accepting the quest timed out (for example, due to
        /// a bad network connection or service failure).
        /// </summary>
        Timeout = 4,

        /// <summary>
        /// The quest is no longer available (for example, because
        /// too many players have already accepted the quest).
        /// </summary>
        QuestNoLongerAvailable = 5,

        /// <summary>
        /// The quest is not yet available (for example, if the
        /// player attempts to accept an upcoming quest).
        /// </summary>
        QuestNotStarted = 6,
    }
}
