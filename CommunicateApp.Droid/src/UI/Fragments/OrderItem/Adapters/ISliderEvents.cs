/*
 * One callback takes an opacity for each slider index; the other takes write-only rendering flags
 * and an UpdateRendering call.
 */
namespace CommunicateApp.Droid.UI.Fragments.OrderItem.Adapters
{
    public interface ISliderValueChange
    {
        void SetOpacity(int sliderIndex, float opacity);
    }

    public interface ISliderEvents
    {
        bool TextureEnabled { set; }
        bool BackgroundLightEnabledAnimated { set; }
        bool BackgroundLightEnabled { set; }
        void UpdateRendering();
    }
}
