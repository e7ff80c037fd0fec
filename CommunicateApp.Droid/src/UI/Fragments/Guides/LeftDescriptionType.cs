/*
 * Label sets that SetLeftDescriptionTexts can add beside the guide image; None adds nothing.
 */
namespace CommunicateApp.Droid.UI.Fragments.Guides
{
    public enum LeftDescriptionType
    {
        Drawings,
        Arrows,
        None,
    }
}
