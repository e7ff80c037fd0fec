/*
 * Hosts a vertical list of opacity sliders and one or two on/off toggles in an inflated layout,
 * and links them to a model handler. Setup groups the given models into slider slots with
 * MapSliders, creates one slider handle per slot, adds a light toggle and, optionally, a texture
 * toggle, and subscribes to their property changes. A slider change pushes its value to the
 * handler for every model id in its slot and is re-raised as OpacityChanged. Toggle changes are
 * re-raised as BackgroundChanged or TextureChanged. Reset relies on state that Setup stores, so it
 * must not run before Setup.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using CommunicateApp.Droid.UI.Fragments.OrderItem.Adapters;
using Java.Interop;
using LanlaZa.Mobile.ThreeD.Handlers;
using AndroidView = Android.Views.View;
using Vector = AndroidX.VectorDrawable.Graphics.Drawable.VectorDrawableCompat;

namespace CommunicateApp.Droid.UI.Custom
{
    public class SliderView : RelativeLayout
    {
        public event EventHandler<float> OpacityChanged;

        public event EventHandler<bool> TextureChanged;

        public event EventHandler<bool> BackgroundChanged;

        private RecyclerView _rvSliders;
        private ImageView _ivArrow;
        private ModelHandler _modelHandler;
        private Model3DSliderAdapter _slidersAdapter;
        private SliderModelMappings _sliderMappings;
        /// <summary>
        /// Slider handles are indexed by each mapping's SliderIndex, so position i pairs with
        /// _sliderMappings.Slider(i). This stays null until Setup runs.
        /// </summary>
        private Model3DSliderAdapter.ISliderHandle[] _sliders;
        private Model3DSliderAdapter.IToggleHandle _backgroundToggle;
        /// <summary>
        /// Stays null when Setup is told no texture is available, which is why Dispose and Reset
        /// check it first.
        /// </summary>
        private Model3DSliderAdapter.IToggleHandle _textureHandle;

        public SliderView(Context context) : this(context, null) { }

        public SliderView(Context context, IAttributeSet attributeSet) : this(context, attributeSet, 0) { }

        public SliderView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) => InitViews();

        /// <summary>
        /// Constructor used when the runtime wraps an existing Java-side instance; it inflates the
        /// layout as well.
        /// </summary>
        public SliderView(IntPtr intPtr, JniHandleOwnership jniHandleOwnership) : base(intPtr, jniHandleOwnership) => InitViews();

        /// <summary>
        /// Setup reads these labels when it adds the toggles, so they must be assigned before Setup
        /// is called.
        /// </summary>
        public string LightOnText { get; set; }
        public string LightOffText { get; set; }
        public string ColorOnText { get; set; }
        public string ColorOffText { get; set; }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // The fields are null-checked because Setup may never have run, and then nothing was
            // subscribed.
            if (disposing)
            {
                if (_sliders != null)
                {
                    foreach (var slider in _sliders)
                    {
                        if (slider != null)
                        {
                            slider.PropertyChanged -= OnOpacityChanged;
                        }
                    }
                }
                if (_backgroundToggle != null)
                {
                    _backgroundToggle.PropertyChanged -= OnBackgroundChanged;
                }
                if (_textureHandle != null)
                {
                    _textureHandle.PropertyChanged -= OnTextureChanged;
                }
            }
        }

        private void InitViews()
        {
            var view = AndroidView.Inflate(Context, Resource.Layout.ViewSlider, this);

            _ivArrow = view.FindViewById<ImageView>(Resource.Id.ivArrow);
            _ivArrow.SetImageDrawable(Vector.Create(Context.Resources, Resource.Drawable.view_slider_arrow_up, null));
            _ivArrow.Visibility = Android.Views.ViewStates.Gone;
            _rvSliders = view.FindViewById<RecyclerView>(Resource.Id.rvSliders);
        }

        public void Setup(ModelHandler modelHandler,
                          System.Collections.Generic.HashSet<LanlaZa.Mobile.DataStructures.Model.SliderModelInfo> models,
                          bool isTextureAvailable)
        {
            _modelHandler = modelHandler;
            // The mapping is built first because its Count sizes both the adapter and the handle
            // array.
            _sliderMappings = MapSliders(models);
            _slidersAdapter = new Model3DSliderAdapter(Context, _sliderMappings.Count);
            _sliders = new Model3DSliderAdapter.ISliderHandle[_sliderMappings.Count];

            foreach (var model in _sliderMappings.Sliders)
            {
                var image = SliderTypes.SliderIconForModelType(model.ModelType, model.ModelAffiliation);
                // Handles are stored at the mapping's index rather than in loop order, so the
                // index lookup in OnOpacityChanged finds the matching slot.
                _sliders[model.SliderIndex] = _slidersAdapter.AddSlider(image);
                _sliders[model.SliderIndex].PropertyChanged += OnOpacityChanged;
            }

            _backgroundToggle = _slidersAdapter.AddToggle(LightOnText, LightOffText);
            _backgroundToggle.PropertyChanged += OnBackgroundChanged;

            if (isTextureAvailable)
            {
                _textureHandle = _slidersAdapter.AddToggle(ColorOnText, ColorOffText);
                _textureHandle.PropertyChanged += OnTextureChanged;
            }

            _rvSliders.SetAdapter(_slidersAdapter);
            _rvSliders.SetLayoutManager(new LinearLayoutManager(Context) { Orientation = LinearLayoutManager.Vertical });

            Reset();
        }

        private SliderModelMappings MapSliders(System.Collections.Generic.HashSet<LanlaZa.Mobile.DataStructures.Model.SliderModelInfo> models)
        {
            var result = new SliderModelMappings();
            // Each added slot takes the next index, so indices run 0..n-1 in the order below.
            // Example: 2 client bridges, 1 outer bridge, 3 full models and 2 other models give
            // indices 0–1, then 2, then 3 (one slot shared by all three full models), then 4–5,
            // for 6 slots.
            var index = 0;

            // Add Inner Groups
            foreach (var l in models.Where(m => m.ModelType == LanlaZa.Mobile.DataStructures.Model.ModelType.MOXY_BRIDGE && m.ModelAffiliation == LanlaZa.Mobile.DataStructures.Model.ModelAffiliation.CLIENT))
            {
                result.Add(index++, l.ModelId, l.ModelType, l.ModelAffiliation);
            }

            // Add Outer Groups
            foreach (var l in models.Where(m => m.ModelType == LanlaZa.Mobile.DataStructures.Model.ModelType.MOXY_BRIDGE && m.ModelAffiliation == LanlaZa.Mobile.DataStructures.Model.ModelAffiliation.CLIENT_OUTER))
            {
                result.Add(index++, l.ModelId, l.ModelType, l.ModelAffiliation);
            }

            // Add full model
            var full_models = models.Where(m => m.ModelType == LanlaZa.Mobile.DataStructures.Model.ModelType.FULL_MODEL).Select(m => m.ModelId).ToHashSet();
            // All full-model ids share one slot, and that slot is added only when at least one
            // full model exists.
            if (full_models.Count > 0)
            {
                result.AddGrouping(index++, LanlaZa.Mobile.DataStructures.Model.ModelType.FULL_MODEL, LanlaZa.Mobile.DataStructures.Model.ModelAffiliation.CLIENT_COMBINATION, full_models);
            }

            // Add Remaining
            foreach (var m in models.Where(m => m.ModelType != LanlaZa.Mobile.DataStructures.Model.ModelType.MOXY_BRIDGE && m.ModelType != LanlaZa.Mobile.DataStructures.Model.ModelType.FULL_MODEL))
            {
                // Bridge models are excluded here, so a bridge whose affiliation is neither client
                // nor client outer gets no slider at all.
                result.Add(index++, m.ModelId, m.ModelType, m.ModelAffiliation);
            }

            return result;
        }

        private void OnOpacityChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The sender is matched by reference to find its index. That index selects the
            // mapping, and every model id in the mapping receives the new value, so the full-model
            // slot changes all full models together.
            for (int i = 0; i < _sliders.Length; i++)
            {
                if (_sliders[i] == sender)
                {
                    SliderModelMappings.SliderModel model = _sliderMappings.Slider(i).Value;
                    _modelHandler.SetOpacities(model.ModelIds, _sliders[i].Value);
                    OpacityChanged?.Invoke(this, _sliders[i].Value);
                }
            }
        }

        private void OnBackgroundChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The background state is only re-raised; unlike the texture state, it is not passed
            // to the model handler.
            BackgroundChanged?.Invoke(this, _backgroundToggle.Value);
        }

        private void OnTextureChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            _modelHandler.ShowTextureIfAvailable = _textureHandle.Value;
            TextureChanged?.Invoke(this, _textureHandle.Value);
        }

        public void Reset()
        {
            // Opacities are reset on the handler first. Each slider is then set to the current
            // opacity of its slot's first model id, so a grouped slot shows one representative
            // value.
            _modelHandler.ResetOpacities();

            foreach (var m in _sliderMappings.Sliders)
            {
                var opacity = _modelHandler.CurrentOpacity(m.ModelIds.First());
                _sliders[m.SliderIndex].Value = opacity;
            }

            _backgroundToggle.Value = true;

            if (_textureHandle != null)
            {
                _textureHandle.Value = true;
            }

            // Texture is enabled on the handler and TextureChanged is raised directly, even when
            // no texture toggle exists; BackgroundChanged is not raised here.
            _modelHandler.ShowTextureIfAvailable = true;
            TextureChanged?.Invoke(this, true);
        }
    }
}
