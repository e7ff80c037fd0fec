/*
 * Image formats; Undefined is an alias sharing Unknown's value zero.
 */
namespace LanlaZa.Mobile.DataStructures.Attachments
{
    public enum ImageType
    {
        Unknown,
        Undefined = Unknown,
        Jpeg,
        Png
    }
}
