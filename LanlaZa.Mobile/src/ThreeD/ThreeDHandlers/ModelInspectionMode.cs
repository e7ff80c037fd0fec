/*
 * Four modes; Default has value 0, so it is the enum's default value.
 */
namespace LanlaZa.Mobile.ThreeD.ThreeDHandlers
{
    public enum ModelInspectionMode
    {
        Default,
        Timeline,
        BeforeAfterSlider,
        Toggle
    }
}
