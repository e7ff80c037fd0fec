/*
 * Owns an EGL display, context and window surface bound to a SurfaceTexture, exposes the OpenGL ES
 * 2 API through Silk.NET, and draws ModelHandler's models into it. StartRenderer comes first: it
 * initializes EGL, uploads the models with GPUSetup and marks the renderer initialized, after
 * which SetupCamera does work. Drawing happens on demand, through Render calls, ModelHandler's
 * DidUpdate and Choreographer frame callbacks posted by each gesture step. Touch methods keep
 * per-gesture baselines and turn finger positions into rotation, zoom and translation calls on the
 * model renderer. Finish releases all GL resources.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Javax.Microedition.Khronos.Egl;
using Silk.NET.OpenGLES;
using System;
using System.Collections.Generic;
using LanlaZa.Mobile.DataStructures.Model;
using LanlaZa.Mobile.ThreeD.Handlers;
using Math = Java.Lang.Math;

namespace LanlaZa.Mobile.Droid.Shared.UI.ThreeD
{
  public class AndroidGLRenderer : Java.Lang.Object, Choreographer.IFrameCallback
  {
    /// <summary>
    /// Set by InitRunLoop after setup and cleared by Finish; SetupCamera does nothing while it is
    /// false.
    /// </summary>
    private bool _isInitialized;
    /// <summary>
    /// Set by Finish; Render returns immediately while it is true.
    /// </summary>
    private bool _isFinished;
    private IEGL10 _egl;
    private EGLDisplay _display;
    private EGLConfig _config;
    private EGLContext _context;
    private EGLSurface _surface;
    private const int EGL_CONTEXT_CLIENT_VERSION = 0x3098;
    private const int EGL_OPENGL_ES2_BIT = 4;
    private readonly Context _activityContext;
    private int _width;
    private int _height;
    private float _fingerDistanceBegin;
    private float _current2DRotationAngle;

    private float Density => _activityContext.Resources.DisplayMetrics.Density;
    private PointF _currentRotation = new PointF();
    /// <summary>
    /// Gets or sets surface texture where renderer draws content.
    /// </summary>
    public SurfaceTexture SurfaceTexture { get; set; }
    public bool IsInteractionActive { get; private set; }
    public bool IsDoubleFingerMode { get; private set; }

    /// <summary>
    /// Last touch point for one-finger rotation, or the midpoint recorded when a two-finger gesture
    /// began.
    /// </summary>
    private PointF _currentCenter = new PointF();
    private float _fingerDistanceEnd = 1f;
    private ModelHandler _modelHandler;
    /// <summary>
    /// Requests an ES2-renderable config with 8 bits per color and alpha channel, a 16-bit depth
    /// buffer and no stencil.
    /// </summary>
    private static readonly int[] DefaultConfigSpec =
    {
      EGL10.EglRenderableType, EGL_OPENGL_ES2_BIT,
      EGL10.EglRedSize, 8,
      EGL10.EglGreenSize, 8,
      EGL10.EglBlueSize, 8,
      EGL10.EglAlphaSize, 8,
      EGL10.EglDepthSize, 16,
      EGL10.EglStencilSize, 0,
      EGL10.EglNone
    };

    static readonly int[] DefaultAttribList =
    {
      EGL_CONTEXT_CLIENT_VERSION, 2,
      EGL10.EglNone
    };
    private GL _gl;

    public AndroidGLRenderer(Context context, SurfaceTexture surface)
    {
      _activityContext = context;
      SurfaceTexture = surface;
    }

    public bool StartRenderer(ModelHandler modelHandler, HashSet<DentalModel> dentalModels)
    {
      // Clears the previous handler's data before switching, then routes the new handler's update
      // notifications to forced renders.
      _modelHandler?.Clear();
      _modelHandler = modelHandler;
      _modelHandler.DidUpdate = () => Render(true);
      return InitRunLoop(dentalModels);
    }

    public bool UpdateRendering
    {
      set => _modelHandler.Renderer.UpdateRendering = value;
    }

    public void DestroySurfaceAndContinueRunLoop()
    {
      // Releases only the window surface; context, display and models stay, and Render skips
      // drawing while _surface is null.
      if (!_isFinished &&
          _egl != null &&
          _surface != null)
      {
        _egl.EglDestroySurface(_display, _surface);
      }
      SurfaceTexture = null;
      _surface = null;
    }

    public void Finish()
    {
      _isFinished = true;
      _isInitialized = false;
      FinalizeGL();
      _surface = null;
    }

    public void SetupCamera(int width, int height)
    {
      if (!_isInitialized)
        return;
      // The stored size feeds Render's viewport and normalizes zoom and translation.
      _width = width;
      _height = height;

      _modelHandler.FitCamera(_width, _height, 1f, false);
    }

    public void Render(bool forceUpdate = false)
    {
      if (_isFinished || _surface == null)
      {
        return;
      }

      if (forceUpdate)
      {
        _modelHandler.Renderer.UpdateRendering = true;
      }

      // Makes this context current only when another context or surface is current, avoiding a
      // make-current call on every frame.
      if (!_context.Equals(_egl.EglGetCurrentContext()) ||
          !_surface.Equals(_egl.EglGetCurrentSurface(EGL10.EglDraw)))
      {
        _egl.EglMakeCurrent(_display, _surface, _surface, _context);
      }

      // Buffers are swapped only when the model renderer reports that it drew.
      if (_modelHandler.Renderer.Render())
      {
        _gl?.Viewport(0, 0, (uint)_width, (uint)_height);
        _egl.EglSwapBuffers(_display, _surface);
      }
    }

    public void ResetPosition(int w, int h, float scale)
    {
      _modelHandler.FitCamera(w, h, scale, true);
      _modelHandler.Renderer.UpdateRendering = true;
      Choreographer.Instance.PostFrameCallback(this);
    }

    public void Rotate3D(PointF touch)
    {
      // Adds the movement since the previous touch divided by density; with density 2, a move from
      // x 100 to 140 adds 20. The running total is passed on, not the step.
      _currentRotation.X += (touch.X - _currentCenter.X) / Density;
      _currentRotation.Y += (touch.Y - _currentCenter.Y) / Density;
      _modelHandler.Renderer.Rotate3D(_currentRotation.X, _currentRotation.Y, (float)Math.ToRadians(0.1));
      _modelHandler.Renderer.UpdateRendering = true;
      _currentCenter = touch;
      // Frame callbacks fire once per post, so each gesture step posts again to get a DoFrame
      // render.
      Choreographer.Instance.PostFrameCallback(this);
    }

    public void InteractionBegan1Finger(PointF touch)
    {
      IsInteractionActive = true;
      IsDoubleFingerMode = false;
      _currentCenter = new PointF(touch.X, touch.Y);
      _currentRotation = new PointF();
      _modelHandler.Renderer.InteractionBegan();
    }

    public void InteractionBegan2Finger(PointF touch1, PointF touch2)
    {
      TouchTommy2FingerStarted(touch1, touch2);
    }

    public void InteractionEnded()
    {
      IsInteractionActive = false;
    }

    public void Move2Finger(PointF touch1, PointF touch2)
    {
      Rotate2D(touch1, touch2);
      Zoom(touch1, touch2);
      Translation(touch1, touch2);
      _modelHandler.Renderer.UpdateRendering = true;
      Choreographer.Instance.PostFrameCallback(this);
    }

    private void TouchTommy2FingerStarted(PointF a, PointF b)
    {
      IsInteractionActive = true;
      IsDoubleFingerMode = true;
      float xDiff = b.X - a.X;
      float yDiff = b.Y - a.Y;
      _modelHandler.Renderer.InteractionBegan();
      // Distance, midpoint and angle are baselines for the whole gesture; Move2Finger measures
      // against them, not against the previous event.
      _fingerDistanceBegin = PointDist(xDiff, yDiff);
      _currentCenter = new PointF((b.X + a.X) / 2f, (b.Y + a.Y) / 2f);
      _current2DRotationAngle = Calculate2DRotationAngle(a, b);
    }

    private void Translation(PointF a, PointF b)
    {
      float newPointX = (b.X + a.X) / 2;
      float newPointY = (b.Y + a.Y) / 2;

      // With width 1000 and density 2 the divisor is 500, so a 100-pixel midpoint move gives tX
      // 0.2.
      float tX = (newPointX - _currentCenter.X) / (Density * _width / 4f);
      float tY = (newPointY - _currentCenter.Y) / (Density * _height / 4f);

      _modelHandler.Renderer.Translation(_currentCenter.X, _currentCenter.Y, tX, tY, Density / 2f);

      return;
    }

    private void Zoom(PointF a, PointF b)
    {
      float newPointX = (b.X + a.X) / 2;
      float newPointY = (b.Y + a.Y) / 2;

      float xDiff = b.X - a.X;
      float yDiff = b.Y - a.Y;
      _fingerDistanceEnd = PointDist(xDiff, yDiff);
      // Fingers spreading from 200 to 300 pixels apart give a factor of 1.5.
      float zoomFactor = (_fingerDistanceEnd / _fingerDistanceBegin);
      // The midpoint is mapped to -1 to 1 across the view; x 750 on a width of 1000 becomes 0.5.
      _modelHandler.Renderer.ZoomCenter(newPointX / _width * 2 - 1, newPointY / _height * 2 - 1, zoomFactor);
    }

    private void Rotate2D(PointF a, PointF b)
    {
      float diff = _current2DRotationAngle - Calculate2DRotationAngle(a, b);
      // Rotates about the z axis by the angle change since the gesture began, scaled by
      // 1/(10·density).
      _modelHandler.Renderer.Rotate2D(0, 0, 1, diff, 1 / (10 * Density));
    }

    private float Calculate2DRotationAngle(PointF a, PointF b)
    {
      float dX1 = b.X - a.X;
      float dY1 = b.Y - a.Y;
      // Atan2 receives the x difference first, so the angle is measured from the y axis, in
      // degrees.
      return (float)Math.ToDegrees(Math.Atan2(dX1, dY1));
    }

    private float PointDist(float x, float y)
    {
      return (float)Math.Sqrt(x * x + y * y);
    }

    private bool InitRunLoop(HashSet<DentalModel> dentalModels)
    {
      _isFinished = false;
      InitializeGL();
      // Uploading needs the context made current by InitializeGL; exceptions from either call
      // reach the caller.
      _modelHandler.GPUSetup(_gl, dentalModels);
      _isInitialized = true;
      return _isInitialized;
    }

    public void DoFrame(long frameTimeNanos)
    {
      Render();
    }

    private void InitializeGL()
    {
      _egl = EGLContext.EGL.JavaCast<IEGL10>();
      _display = _egl.EglGetDisplay(EGL10.EglDefaultDisplay);
      if (_display == EGL10.EglNoDisplay)
      {
        throw new Exception("Failed to get default display.");
      }

      // The array receives the EGL major and minor version, which are not used further.
      if (!_egl.EglInitialize(_display, new int[2]))
      {
        throw new Exception("Failed to initialize EGL display.");
      }

      _config = ChooseEGLConfig();

      if (_config == null)
      {
        throw new Exception("EGL config is null", new ArgumentNullException("config"));
      }

      // Built on the current SurfaceTexture, so that property must be set before StartRenderer.
      _surface = _egl.EglCreateWindowSurface(_display, _config, SurfaceTexture, null);
      if (_surface == null || _surface == EGL10.EglNoSurface)
      {
        throw new Exception("Failed to create EGL window surface.");
      }

      _context = _egl.EglCreateContext(_display, _config, EGL10.EglNoContext, DefaultAttribList);
      if (_context == null || _context == EGL10.EglNoContext)
      {
        throw new InvalidOperationException("Failed to create EGL context.");
      }

      if (!_egl.EglMakeCurrent(_display, _surface, _surface, _context))
      {
        throw new Exception("Failed to make EGL context current.");
      }

      // GL entry points are looked up through AndroidOpenTKBindingsContext once the context is
      // current.
      _gl = Silk.NET.OpenGLES.GL.GetApi(new AndroidOpenTKBindingsContext());
    }

    private void FinalizeGL()
    {
      // Model data is cleared even when EGL was never set up.
      _modelHandler?.Clear();

      if (_egl == null)
      {
        return;
      }

      _egl.EglMakeCurrent(_display, EGL10.EglNoSurface, EGL10.EglNoSurface, EGL10.EglNoContext);
      _egl.EglDestroyContext(_display, _context);
      if (_surface != null)
      {
        _egl.EglDestroySurface(_display, _surface);
      }
      _egl.EglTerminate(_display);
      _egl.Dispose();
      _display.Dispose();
      _egl = null;

      // Clear up memory. When LargeObjectHeap reaches a certain size it wont clean up by it self. Seems to be buggy.
      System.Runtime.GCSettings.LargeObjectHeapCompactionMode = System.Runtime.GCLargeObjectHeapCompactionMode.CompactOnce;
      System.GC.Collect(System.GC.MaxGeneration);
      System.GC.WaitForPendingFinalizers();
      return;
    }

    private EGLConfig ChooseEGLConfig()
    {
      EGLConfig[] configs = new EGLConfig[1];
      int[] configCounts = new int[1];
      // Asks for at most one matching config; a failed call throws, while zero matches return
      // null, which InitializeGL turns into an exception.
      var result = _egl.EglChooseConfig(_display, DefaultConfigSpec, configs, 1, configCounts);
      if (!result)
      {
        throw new Exception("Failed to choose EGL config.");
      }

      if (configCounts[0] <= 0)
      {
        return null;
      }

      return configs[0];
    }
  }
}
