/*
 * An animation that, each frame, moves the model view's vertical offset and height toward their
 * targets, and also a left panel's width when one is set.
 */
using Android.Views;
using Android.Views.Animations;

namespace CommunicateApp.Droid.UI.Custom
{
    public class ModelResizeAnimation : Animation
    {
        public float ModelOffset { get; set; }
        public View ModelView { get; set; }
        public View LeftPanel { get; set; }
        public int TargetWidthLeftPanel { get; set; }
        public float TargetHeight { get; set; }

        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            // Each step covers a fraction of the remaining distance from the current value, not
            // from the start value. With height 100, target 200 and time 0.5 the result is 150,
            // and later frames start from there.
            ModelView.TranslationY = (int) (ModelView.TranslationY + (ModelOffset - ModelView.TranslationY)*interpolatedTime);

            if (LeftPanel != null)
            {
                var panelParam = LeftPanel.LayoutParameters;
                panelParam.Width = (int) (LeftPanel.Width + (TargetWidthLeftPanel - LeftPanel.Width)*interpolatedTime);
                LeftPanel.LayoutParameters = panelParam;
            }

            var param = ModelView.LayoutParameters;
            param.Height = (int) (ModelView.Height + (TargetHeight - ModelView.Height)*interpolatedTime);
            ModelView.LayoutParameters = param;
        }

        public override bool WillChangeBounds()
        {
            return true;
        }
    }
}
