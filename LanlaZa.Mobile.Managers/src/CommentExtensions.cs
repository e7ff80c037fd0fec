namespace LanlaZa.Mobile.Managers
{
    using LanlaZa.Mobile.DataStructures.Comments;
    
    public static class CommentExtensions
    {
        /// <summary>
        /// A utility tool used for separating comments created by you vs. comments received from lab.
        /// </summary>
        public static bool AuthorIsMe(this Comment comment)
        {
            // Comparison ignores case by lowering both sides; a match on either full name or
            // username counts as the user's own comment.
            return UserManager.Instance.User.FullName.ToLower() == comment.Author.ToLower()
                || UserManager.Instance.User.Username.ToLower() == comment.Author.ToLower();
        }
    }
}
