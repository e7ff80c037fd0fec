/*
 * Feeds a RecyclerView with a fixed number of slider rows followed by one row holding up to two
 * toggles. Callers reserve the slider count in the constructor, then claim slots with AddSlider
 * and AddToggle and keep the returned handles. Each handle raises PropertyChanged when its value
 * changes, and the view holders subscribe to it, so changes flow both ways: moving a control
 * writes the handle, and writing the handle moves the control. A slider holder drops its
 * subscription when rebound to another handle, and holders drop theirs when disposed.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.Common;

namespace CommunicateApp.Droid.UI.Fragments.OrderItem.Adapters
{
    public class Model3DSliderAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Slider position as a fraction; the seek bar shows it multiplied by 100.
        /// </summary>
        public interface ISliderHandle : INotifyPropertyChanged
        {
            float Value { get; set; }
        }

        /// <summary>
        /// Value selects the name shown beside the switch: NameOn when true, NameOff when false.
        /// </summary>
        public interface IToggleHandle : INotifyPropertyChanged
        {
            bool Value { get; set; }
            string NameOn { get; set; }
            string NameOff { get; set; }
        }

        private class SliderHandle : ISliderHandle
        {
            public event PropertyChangedEventHandler? PropertyChanged;
            private float               _value;
            public float Value
            {
                get => _value;
                set
                {
                    // An unchanged value raises no event, which ends the round trip between seek
                    // bar and handle once both agree.
                    if ( _value == value ) return;
                    _value = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
                }
            }
            public Drawable? Icon { get; set; }
        }

        private class ToggleHandle : IToggleHandle
        {
            public event PropertyChangedEventHandler? PropertyChanged;
            private bool                _value;
            public bool Value
            {
                get => _value;
                set
                {
                    if ( Equals(_value, value) ) return;
                    _value = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
                }
            }
            public string? NameOn { get; set; }
            public string? NameOff { get; set; }
        }

        /// <summary>
        /// View holder for one slider row: its seek bar writes the bound handle, and the handle's
        /// changes move the seek bar.
        /// </summary>
        class UISlider : RecyclerView.ViewHolder
        {
            private SliderHandle?   _handle;
            private readonly SeekBar _seekBar;

            public UISlider(View itemView) : base(itemView)
            {
                _seekBar = itemView.FindViewById<SeekBar>(R.Id.seekBar);
                _seekBar.ProgressChanged += OnProgressChanged;
            }

            public void SetHandle(SliderHandle handle)
            {
                // Unsubscribes from the previous handle so a recycled holder stops reacting to a
                // slider it no longer shows.
                if ( _handle != null ) _handle.PropertyChanged -= OnValueChanged;
                _handle = handle;
                _seekBar.SetThumb(handle.Icon);
                // The thumb is offset by a tenth of the icon width, for example 5 pixels for a
                // 50-pixel icon.
                _seekBar.ThumbOffset = (int)(0.1*handle.Icon!.IntrinsicWidth);
                if ( _handle != null )
                {
                    _handle.PropertyChanged += OnValueChanged;
                    // Called once directly so the seek bar shows the handle's current value right
                    // away.
                    OnValueChanged();
                }
            }

            private void OnValueChanged(object? sender = null, PropertyChangedEventArgs? e = null)
            {
                // For example, a value of 0.25 sets progress 25; the int cast truncates any
                // remaining fraction.
                _seekBar.Progress = (int)(_handle!.Value*100);
            }

            private void OnProgressChanged(object? sender, SeekBar.ProgressChangedEventArgs e)
            {
                if ( _handle == null ) return;
                // Progress 40 becomes a value of 0.4; events that arrive before any handle is
                // bound are ignored.
                _handle.Value = e.Progress/100f;
            }

            /// <summary>
            /// Removes both subscriptions on dispose, so neither the handle nor the seek bar keeps
            /// calling this holder.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                if ( disposing )
                {
                    if ( _handle != null ) _handle.PropertyChanged -= OnValueChanged;
                    _seekBar.ProgressChanged -= OnProgressChanged;
                }
            }
        }

        /// <summary>
        /// View holder for the toggle row: each side pairs a switch with a label and follows its
        /// own handle, kept in separate fields and handlers.
        /// </summary>
        class ToggleButtons : RecyclerView.ViewHolder
        {
            private readonly Switch                   _switchLeft;
            private readonly AppCompatTextView        _textLeft;
            private readonly Switch                   _switchRight;
            private readonly AppCompatTextView        _textRight;
            private ToggleHandle?            _leftHandle;
            private ToggleHandle?            _rightHandle;

            public ToggleButtons(View itemView) : base(itemView)
            {
                _switchLeft = itemView.FindViewById<Switch>(R.Id.switchLeft);
                _switchRight = itemView.FindViewById<Switch>(R.Id.switchRight);
                _textLeft = itemView.FindViewById<AppCompatTextView>(R.Id.switchTextLeft);
                _textRight = itemView.FindViewById<AppCompatTextView>(R.Id.switchTextRight);
                _switchLeft.CheckedChange += OnLeftChanged;
                _switchRight.CheckedChange += OnRightChanged;
            }

            /// <summary>
            /// A null handle is accepted and hides that side; the update runs at once so the views
            /// match the new handle.
            /// </summary>
            public void AddLeftHandle(ToggleHandle handle)
            {
                if ( _leftHandle != null ) _leftHandle.PropertyChanged -= OnLeftHandleChanged;
                _leftHandle = handle;
                if ( _leftHandle != null ) _leftHandle.PropertyChanged += OnLeftHandleChanged;
                UpdateLeftToggle();
            }

            public void AddRightHandle(ToggleHandle handle)
            {
                if ( _rightHandle != null ) _rightHandle.PropertyChanged -= OnRightHandleChanged;
                _rightHandle = handle;
                if ( _rightHandle != null ) _rightHandle.PropertyChanged += OnRightHandleChanged;
                UpdateRightToggle();
            }

            private void OnLeftHandleChanged(object? sender, PropertyChangedEventArgs e)
            {
                UpdateLeftToggle();
            }

            private void OnRightHandleChanged(object? sender, PropertyChangedEventArgs e)
            {
                UpdateRightToggle();
            }

            /// <summary>
            /// A flip writes the handle, whose event updates the views, and then updates them again
            /// directly; setting Checked to the value it already has raises no further change.
            /// </summary>
            private void OnLeftChanged(object? sender, CompoundButton.CheckedChangeEventArgs e)
            {
                _leftHandle!.Value = e.IsChecked;
                UpdateLeftToggle();
            }

            private void OnRightChanged(object? sender, CompoundButton.CheckedChangeEventArgs e)
            {
                _rightHandle!.Value = e.IsChecked;
                UpdateRightToggle();
            }

            /// <summary>
            /// With no handle, the switch and label are made Invisible rather than Gone, so they
            /// keep their space in the row.
            /// </summary>
            private void UpdateLeftToggle()
            {
                if ( _leftHandle == null )
                {
                    _switchLeft.Visibility = ViewStates.Invisible;
                    _textLeft.Visibility = _switchLeft.Visibility;
                    return;
                }
                _switchLeft.Visibility = ViewStates.Visible;
                _textLeft.Visibility = _switchLeft.Visibility;
                _switchLeft.Checked = _leftHandle.Value;
                _textLeft.Text = _leftHandle.Value ? _leftHandle.NameOn : _leftHandle.NameOff;
                // The label sits on the left when on and on the right when off, centred vertically
                // in both cases.
                _textLeft.Gravity = _leftHandle.Value ? GravityFlags.Left | GravityFlags.CenterVertical : GravityFlags.Right | GravityFlags.CenterVertical;
            }

            private void UpdateRightToggle()
            {
                if ( _rightHandle == null )
                {
                    _switchRight.Visibility = ViewStates.Invisible;
                    _textRight.Visibility = _switchRight.Visibility;
                    return;
                }
                _switchRight.Visibility = ViewStates.Visible;
                _textRight.Visibility = _switchRight.Visibility;
                _switchRight.Checked = _rightHandle.Value;
                _textRight.Text = _rightHandle.Value ? _rightHandle.NameOn : _rightHandle.NameOff;
                _textRight.Gravity = _rightHandle.Value ? GravityFlags.Left | GravityFlags.CenterVertical : GravityFlags.Right | GravityFlags.CenterVertical;
            }

            /// <summary>
            /// Unsubscribes from both handles and both switches.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                if ( disposing )
                {
                    if ( _leftHandle != null ) _leftHandle.PropertyChanged -= OnLeftHandleChanged;
                    if ( _rightHandle != null ) _rightHandle.PropertyChanged -= OnRightHandleChanged;
                    _switchLeft.CheckedChange -= OnLeftChanged;
                    _switchRight.CheckedChange -= OnRightChanged;
                }
            }
        }

        /// <summary>
        /// View type codes returned by GetItemViewType and checked in OnCreateViewHolder.
        /// </summary>
        private enum Type
        {
            Slider,
            Toggle
        }

        private readonly Context        _context;
        private readonly SliderHandle[] _sliders;
        private readonly ToggleHandle[] _toggles;

        /// <summary>
        /// sliderCount fixes the number of slider rows and cannot grow; there are always two toggle
        /// slots.
        /// </summary>
        public Model3DSliderAdapter(Context context, int sliderCount)
        {
            _context = context;
            _sliders = new SliderHandle[sliderCount];
            _toggles = new ToggleHandle[2];
        }

        /// <summary>
        /// Claims the first empty slot, so sliders appear in the order they were added; once every
        /// slot is taken it throws.
        /// </summary>
        public ISliderHandle AddSlider(int iconResourceId)
        {
            for ( var i = 0; i < _sliders.Length; i++ )
            {
                if ( _sliders[i] == null )
                {
                    var handle = new SliderHandle {Icon = _context.Resources.GetDrawable(iconResourceId, null)};
                    _sliders[i] = handle;
                    return handle;
                }
            }

            throw new Exception("Amount of sliders exceeds specified in constructor.");
        }

        /// <summary>
        /// Fills the left toggle first, then the right; a third call throws. A slot that is never
        /// filled stays null and shows as a hidden side.
        /// </summary>
        public IToggleHandle AddToggle(string nameOn, string nameOff)
        {
            for ( var i = 0; i < _toggles.Length; i++ )
            {
                if ( _toggles[i] == null )
                {
                    var handle = new ToggleHandle {NameOn = nameOn, NameOff = nameOff};
                    _toggles[i] = handle;
                    return handle;
                }
            }

            throw new Exception("Amount of toggles exceeds maximum of 2.");
        }

        /// <summary>
        /// Positions below the slider count are sliders; every later position is the toggle row.
        /// With 3 sliders, positions 0 to 2 are sliders and position 3 is the toggle row.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return position < _sliders.Length ? (int)Type.Slider : (int)Type.Toggle;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var inflater = LayoutInflater.From(parent.Context)!;
            if ( viewType == (int)Type.Slider )
            {
                return new UISlider(inflater.Inflate(R.Layout.UI_Slider3D, parent, false));
            } else
            {
                // The toggle handles are attached when the holder is created, not in
                // OnBindViewHolder, so toggles must be added before the list creates this row.
                var buttons = new ToggleButtons(inflater.Inflate(R.Layout.UI_ToggleButtons, parent, false));
                buttons.AddLeftHandle(_toggles[0]);
                buttons.AddRightHandle(_toggles[1]);
                return buttons;
            }
        }

        /// <summary>
        /// Only slider rows are rebound; the toggle row keeps the handles it got when it was
        /// created.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int index)
        {
            if ( index < _sliders.Length )
            {
                (viewHolder as UISlider)?.SetHandle(_sliders[index]);
            }
        }

        /// <summary>
        /// One row per reserved slider plus the single toggle row, so 3 sliders give 4 rows.
        /// </summary>
        public override int ItemCount => _sliders.Length + 1;
    }
}
