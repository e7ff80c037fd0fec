/*
 * Lists three guide kinds by name.
 */
namespace CommunicateApp.Droid.UI.Fragments.Guides
{
    public enum GuideType
    {
        OrderList,
        ThreeDView,
        ImageFlow
    }
}
