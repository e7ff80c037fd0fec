/*
 * A design file entry that adds nothing to the shared Model fields.
 */
namespace LanlaZa.Communicate.MetaDataService.Dto
{
    public sealed class Design : Model
    {
    }
}
