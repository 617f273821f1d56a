namespace GooglePlayGames.BasicApi.Quests
{
    /// <summary>
    /// Status codes indicating the outcome of a quest UI operation.
    /// </summary>
    public enum QuestUiResult
    {
        /// <summary>
        /// The user has accepted a quest.
        /// </summary>
        UserRequestsQuestAcceptance = 0,

        /// <summary>
        /// The player has selected claiming of a milestone.
        /// </summary>
        UserRequestsMilestoneClaiming = 1,

        /// <summary>
        /// An error occurred, because some method arguments were invalid.
        /// </summary>
        BadInput = 2,

        /// <summary>
        /// An error occurred due to an internal Play Games Services error.
        /// </summary>
        InternalError = 3,

        /// <summary>
        /// The user canceled from the UI.
        /// </summary>
        UserCanceled = 4,

        /// <summary>
        /// An error occurred because the player was not authenticated.
        /// </summary>
        NotAuthorized = 5,

        /// <summary>
        /// An error occurred because there was a version mismatch between the
        /// client code and the server.
        /// </summary>
        VersionUpdateRequired = 6,

        /// <summary>
        /// An error occurred because the service call timed out.
        /// </summary>
        Timeout = 7,

        /// <summary>
        /// A quest UI is already being handled.
        /// </summary>
        UiBusy = 8,
    }
}
