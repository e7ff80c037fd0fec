namespace LanlaZa.Communicate.MetaDataService.Client.Exceptions;

/// <summary>
/// The comment does not exist.
/// </summary>
public class CommentNotFoundException : MetaDataClientException
{
    public CommentNotFoundException(string message)
        : base(message)
    {
    }
}
