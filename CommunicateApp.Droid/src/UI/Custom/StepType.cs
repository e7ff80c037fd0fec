/*
 * Four states a step can take: empty, disabled, successful or unsuccessful.
 */
namespace CommunicateApp.Droid.UI.Custom
{
    public enum StepType
    {
        Empty,
        Disabled,
        Successful,
        Unsuccessful
    }
}
