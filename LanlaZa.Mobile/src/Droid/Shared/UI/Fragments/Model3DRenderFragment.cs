/*
 * Hosts a TextureView on which AndroidGLRenderer draws dental models read from disk, and turns
 * touch events into renderer gestures. The renderer can only be created once the view's surface
 * texture is available, which may happen before or after LoadCached3DModels finishes reading the
 * models; _startLock and _startRenderingAction hand the GPU upload to OnSurfaceTextureAvailable
 * when the surface arrives later. After the renderer starts, the camera is fitted to the view
 * size, and size changes refit and redraw. The renderer is finished and dropped in OnDestroyView.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LanlaZa.Mobile.DataStructures.Model;
using LanlaZa.Mobile.DcmHandler;
using LanlaZa.Mobile.HttpHandling.Exceptions;
using LanlaZa.Mobile.Managers.Handlers;
using LanlaZa.Mobile.ThreeD.Handlers;
using Silk.NET.OpenGLES;
using System.Threading;
using LanlaZa.Mobile.ThreeD.ThreeDHandlers;
using Android.Graphics.Drawables;
using Android.Widget;
using LanlaZa.Mobile.Droid.Shared.UI.ThreeD;

namespace LanlaZa.Mobile.Droid.Shared.UI.Fragments
{
  public class Model3DRenderFragment : Fragment, TextureView.ISurfaceTextureListener
  {
    private readonly DcmLoader _dcmLoader = new DcmLoader(new DcmHandler.DcmHandler());
    private readonly object _startLock = new object();
    /// <summary>
    /// GPU upload queued by LoadOnGPU while no renderer exists; taken and cleared under _startLock
    /// so it runs once.
    /// </summary>
    private Action _startRenderingAction;
    private TextureView _glTextureView;
    private AndroidGLRenderer _renderer;
    public bool InProgress { get; private set; }
    public bool ModelsAreLoaded { get; private set; }

    public bool RestrictRotations { get; set; }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      View view = inflater.Inflate(Resource.Layout.model_3d_render_fragment, container, false);

      _glTextureView = view.FindViewById<TextureView>(Resource.Id.glTextureView);

      _glTextureView.Visibility = ViewStates.Visible;
      _glTextureView.SurfaceTextureListener = this;
      _glTextureView.SetOpaque(false);
      _glTextureView.Alpha = 1;
      return view;
    }

    public void OnSurfaceTextureAvailable(SurfaceTexture surface, int width, int height)
    {
      // First surface: create the renderer and take any queued upload inside the lock, then run it
      // outside the lock so StartRenderer does not hold it.
      if (_renderer == null)
      {
        Action pending;
        lock (_startLock)
        {
          _renderer = new AndroidGLRenderer(Activity, surface);
          pending = _startRenderingAction;
          _startRenderingAction = null;
        }
        pending?.Invoke();
      }
      else
      {
        // Later surfaces reuse the existing renderer and its models, only swapping in the new
        // texture and refitting the camera.
        _renderer.SurfaceTexture = surface;
        SetupCamera();
      }
    }

    public override void OnResume()
    {
      base.OnResume();
      _renderer?.Render(true);
    }

    public void Render()
    {
      _renderer?.Render(true);
    }

    /// <summary>
    /// Loads ths dcm-file. Includes the transformation matrix. Can only be done on the background thread so beware when used.
    /// </summary>
    public async Task<(HashSet<SliderModelInfo>, bool)> LoadCached3DModels(
      ModelHandler modelHandler,
      string caseId,
      HashSet<ModelInfo> modelInfoCollection,
      bool showMarginLines,
      Action renderingStarted,
      Action<float> progressBlock, CancellationToken cancellationToken)
    {
      try
      {
        // The finally block returns InProgress to false after success, cancellation or an
        // exception.
        InProgress = true;
        ModelsAreLoaded = false;
        var models = await _dcmLoader.LoadFacetModelsFromDisk(modelInfoCollection, caseId, showMarginLines, progress => { progressBlock(progress); }, cancellationToken);
        bool hasTexture = TextureAvailable(models);

        var successfulLoadedModels = ExtractSuccesfullyLoadedModels(models);

        // Fires after the models were read and checked, before the GPU upload, which may still be
        // waiting for the surface.
        renderingStarted();
        await LoadOnGPU(modelHandler, models);

        return (successfulLoadedModels, hasTexture);
      }
      finally
      {
        InProgress = false;
      }
    }

    private bool TextureAvailable(IEnumerable<DentalModel> models)
    {
      return models.Any(m => m.FacetModel.HasTexture);
    }

    private HashSet<SliderModelInfo> ExtractSuccesfullyLoadedModels(HashSet<DentalModel> loadedModels)
    {
      // An empty result throws NoModelsException, which leaves LoadCached3DModels before
      // renderingStarted or the GPU upload.
      if (loadedModels.Count() == 0)
      {
        throw new NoModelsException();
      }

      var sliderModels = new HashSet<SliderModelInfo>();

      foreach (var model in loadedModels)
      {
        sliderModels.Add(new SliderModelInfo(model.ModelId, model.ModelType, model.ModelAffiliation));
      }
      return sliderModels;
    }

    private async Task<bool> LoadOnGPU(ModelHandler modelHandler, HashSet<DentalModel> dentalModels)
    {
      if (_renderer == null)
      {
        // The null check is repeated inside the lock: if OnSurfaceTextureAvailable created the
        // renderer in between, nothing is queued and the upload runs directly below.
        var tcs = new TaskCompletionSource<bool>();
        bool pending = false;
        lock (_startLock)
        {
          if (_renderer == null)
          {
            // The queued upload runs on whichever thread delivers the surface callback, and
            // completes tcs so the awaiting caller resumes with its result.
            _startRenderingAction = () =>
            {
              var success = StartRenderer(modelHandler, dentalModels);
              SetupCamera();
              tcs.TrySetResult(success);
            };
            pending = true;
          }
        }
        if (pending)
        {
          return await tcs.Task;
        }
      }

      var didStart = StartRenderer(modelHandler, dentalModels);
      SetupCamera();
      return didStart;
    }

    private void DestroyThreeDModel()
    {
      _renderer?.Finish();
      _renderer = null;
    }

    /// <summary>
    /// Only the EGL surface is released; the renderer keeps its context and model data for a later
    /// surface. Returning true lets the TextureView release the SurfaceTexture itself.
    /// </summary>
    public bool OnSurfaceTextureDestroyed(SurfaceTexture surface)
    {
      _renderer?.DestroySurfaceAndContinueRunLoop();
      return true;
    }

    public void OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height)
    {
      SetupCamera();
      Render();
    }

    public void SetupCamera()
    {
      _renderer?.SetupCamera(_glTextureView.Width, _glTextureView.Height);
    }

    public void SetupCamera(int width, int height)
    {
      _renderer?.SetupCamera(width, height);
    }

    public Bitmap TakeScreenshot(Android.Graphics.Rect screenshotArea)
    {
      // Check if screenshotArea is outside of bounds of the Bitmap, in that case it crashes. Offset top to be inside bounds.
      var top = screenshotArea.Height() + screenshotArea.Top > _glTextureView.Bitmap.Height ? _glTextureView.Bitmap.Height - screenshotArea.Height() : screenshotArea.Top;
      // For a bitmap 1000 high and an area with Top 900 and height 200, the bottom would reach
      // 1100, so top becomes 800; left and width pass unchanged.
      return Bitmap.CreateBitmap(_glTextureView.Bitmap, screenshotArea.Left, top, screenshotArea.Width(), screenshotArea.Height());
    }

    private bool StartRenderer(ModelHandler modelHandler, HashSet<DentalModel> dentalModels)
    {
      bool isLoaded = false;

      try
      {
        // Tears down any previous EGL context and model data before a fresh setup, so repeated
        // loads reuse one renderer object.
        _renderer.Finish();
        isLoaded = _renderer.StartRenderer(modelHandler, dentalModels);
        ModelsAreLoaded = isLoaded;

      }
      catch (Exception e)
      {
        // Setup failures are reported as false instead of thrown; ModelsAreLoaded then keeps its
        // previous value.
        Console.WriteLine($"Error starting renderer: {e}");
        isLoaded = false;
      }

      return isLoaded;
    }

    public void UpdateRenderer()
    {
      _renderer.UpdateRendering = true;
    }

    public void DispatchTouch(MotionEvent e)
    {
      _glTextureView.DispatchTouchEvent(e);
    }

    public float ModelTranslationY
    {
      set => _glTextureView.SetY(value);
    }

    public void OnDoubleTap()
    {
      // Refits the camera to the current view size at scale 1 and redraws.
      _renderer.ResetPosition(_glTextureView.Width, _glTextureView.Height, 1.0f);
    }

    public bool OnTouch(View v, MotionEvent e)
    {
      if (e == null || _renderer == null)
      {
        return false;
      }

      // Two-pointer cases come first so a two-finger move is not also taken as a one-finger
      // rotation. RestrictRotations blocks the whole two-finger gesture, which combines 2D
      // rotation, zoom and panning, but not one-finger 3D rotation.
      if (IsTouch2FingerDown(e))
      {
        if (!RestrictRotations)
        {
          _renderer.InteractionBegan2Finger(GetTouch1(e), GetTouch2(e));
        }
      }
      else if (IsTouch2FingerMove(e))
      {
        if (!RestrictRotations)
        {
          _renderer.Move2Finger(GetTouch1(e), GetTouch2(e));
        }
      }
      else if (IsTouch1FingerDown(e))
      {
        _renderer.InteractionBegan1Finger(new PointF(e.GetX(), e.GetY()));
      }
      else if (IsTouch1FingerMove(e))
      {
        _renderer.Rotate3D(new PointF(e.GetX(), e.GetY()));
      }
      else if (IsTouchFingerUp(e))
      {
        _renderer.InteractionEnded();
      }

      // Returns true whenever a renderer exists, including for events that matched no case.
      return true;
    }

    public bool IsInteractionActive => _renderer?.IsInteractionActive ?? false;

    private PointF GetTouch1(MotionEvent e)
    {
      return new PointF(e.GetX(0), e.GetY(0));
    }
    private PointF GetTouch2(MotionEvent e)
    {
      return new PointF(e.GetX(1), e.GetY(1));
    }

    /// <summary>
    /// TouchEvent is Move, and one finger
    /// </summary>
    private bool IsTouch1FingerMove(MotionEvent e)
    {
      // Excludes double-finger mode, so after a second finger lifts, the remaining finger does not
      // rotate until a new Down starts a one-finger interaction.
      return e.Action == MotionEventActions.Move && !_renderer.IsDoubleFingerMode;
    }

    /// <summary>
    /// TouchEvent is Down, and one finger
    /// </summary>
    private bool IsTouch1FingerDown(MotionEvent e)
    {
      return e.Action == MotionEventActions.Down;
    }

    /// <summary>
    /// TouchEvent is Move, and two fingers
    /// </summary>
    private bool IsTouch2FingerMove(MotionEvent e)
    {
      return e.PointerCount == 2 && e.Action == MotionEventActions.Move;
    }

    /// <summary>
    /// TouchEvent is Down, and two fingers
    /// </summary>
    private bool IsTouch2FingerDown(MotionEvent e)
    {
      // Pointer2Down is the down action of the pointer at index 1, the second finger touching
      // while the first stays down.
      return e.PointerCount == 2 && e.Action == MotionEventActions.Pointer2Down;
    }

    private bool IsTouchFingerUp(MotionEvent e)
    {
      return e.Action == MotionEventActions.Up;
    }

    public override void OnDestroyView()
    {
      base.OnDestroyView();
      // A new view creates a new renderer on its first surface.
      DestroyThreeDModel();
    }


    public void OnSurfaceTextureUpdated(SurfaceTexture surface)
    {
    }
  }
}
