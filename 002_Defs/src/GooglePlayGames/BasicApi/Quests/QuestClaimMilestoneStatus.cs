namespace GooglePlayGames.BasicApi.Quests
{
    /// <summary>
    /// Status codes that may indicate failure when claiming a
    /// milestone. All codes indicate failure except Success.
    /// </summary>
    public enum QuestClaimMilestoneStatus
    {
        /// <summary>
        /// The milestone claim was successful.
        /// </summary>
        Success = 0,

        /// <summary>
        /// Claiming the milestone failed, because parameters passed
        /// to the accept operation were incorrect.
        /// </summary>
        BadInput = 1,

        /// <summary>
        /// Claiming the milestone failed because of an internal error.
        /// </summary>
        InternalError = 2,

        /// <summary>
        /// Claiming the milestone failed because the player is not
        /// logged in.
        /// </summary>
        NotAuthorized = 3,

        /// <summary>
        /// Claiming the milestone failed due to a timeout (for example,
        /// a bad network connection or service failure).
        /// </summary>
        Timeout = 4,

        /// <summary>
        /// The milestone has already been claimed.
        /// </summary>
        MilestoneAlreadyClaimed = 5,

        /// <summary>
        /// The milestone could not be claimed.
        /// </summary>
        MilestoneClaimFailed = 6,
    }
}
