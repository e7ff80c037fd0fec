namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The comment was already added.
/// </summary>
public class DuplicateCommentException : MetaDataClientException
{
    public DuplicateCommentException(string message)
        : base(message)
    {
    }
}
