/*
 * Which step of case work is active; None is zero.
 */
namespace LanlaZa.Mobile.DataStructures.Case
{
    public enum ActionState
    {
        None,
        Scan,
        MarginLine,
        Design
    }
}
