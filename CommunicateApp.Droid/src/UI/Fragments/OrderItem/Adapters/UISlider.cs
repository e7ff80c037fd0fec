/*
 * A list row with a seek bar. Each change is reported to OnSliderValueChange as an opacity for the
 * row position held in the bar's Tag.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid;
using System;

namespace CommunicateApp.Droid.UI.Fragments.OrderItem.Adapters
{
    public class UISlider : RecyclerView.ViewHolder
    {
        public SeekBar SeekBar { get; set; }

        public ISliderValueChange OnSliderValueChange;

        public UISlider(View itemView) : base(itemView)
        {
            SeekBar = itemView.FindViewById<SeekBar>(Resource.Id.rowSeekbar);
            SeekBar.ProgressChanged += OnSeekBarItemProgressChange;
        }

        private void OnSeekBarItemProgressChange(object sender, SeekBar.ProgressChangedEventArgs e)
        {
            // The Tag must hold the row index as text, for example "2". Progress 50 is sent as
            // 0.5.
            int position = Convert.ToInt32(SeekBar.Tag.ToString());
            OnSliderValueChange.SetOpacity(position, e.Progress / 100f);
        }

        public float SliderValue
        {
            get => SeekBar.Progress / 100f;
            // The setter truncates, so 0.257 becomes progress 25.
            set => SeekBar.Progress = (int)(value * 100);
        }
    }
}
