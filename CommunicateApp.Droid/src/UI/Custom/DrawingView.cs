/*
 * Lets the user draw freehand strokes over an image and erase them. Each SetColor call opens a new
 * Stroke (a Path plus its Paint) and appends it to the shared list. Touch events extend only that
 * latest stroke, and OnDraw paints every stroke in list order over the base image.
 * SetDrawingDisabled drops the current stroke so touches stop drawing, EraseAll empties every
 * path, and OnSizeChanged rescales all paths to the new view size.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace CommunicateApp.Droid.UI.Custom
{
    public class DrawingView : ImageView
    {
        private List<Stroke> _strokes;
        private Stroke _currentStroke;

        public DrawingView(Context context)
            : this(context, null)
        {
        }

        public DrawingView(Context context, IAttributeSet attrs)
            : this(context, attrs, 0)
        {
        }

        public DrawingView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            _strokes = new List<Stroke>();
            // A software layer lets Clear-mode eraser strokes remove pixels already drawn in this
            // view's layer.
            SetLayerType(LayerType.Software, null);
        }

        public void SetDrawingDisabled()
        {
            _currentStroke = null;
        }

        public void SetColor(Color color)
        {
            // Strokes are only ever added, never removed. Later strokes draw on top, so an eraser
            // stroke clears earlier ones where it passes.
            _currentStroke = new Stroke();
            var paint = new Paint();
            // Transparent selects the eraser: Clear mode with a 40 px stroke instead of the 12 px
            // pen.
            if (color == Color.Transparent)
            {
                paint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.Clear));
                paint.StrokeWidth = 40;
            }
            else
            {
                paint.SetXfermode(null);
                paint.StrokeWidth = 12;
            }
            paint.AntiAlias = true;
            paint.Color = color;
            paint.SetStyle(Paint.Style.Stroke);
            paint.StrokeJoin = Paint.Join.Round;
            _currentStroke.Paint = paint;
            _currentStroke.Path = new Path();
            _strokes.Add(_currentStroke);
        }

        public void EraseAll()
        {
            foreach (var stroke in _strokes)
            {
                stroke.Path.Reset();
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            foreach (var stroke in _strokes)
            {
                canvas.DrawPath(stroke.Path, stroke.Paint);
            }
            Invalidate();
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // With no current stroke, touches are still consumed, so they don't reach views behind
            // while drawing is off.
            if (_currentStroke == null)
            {
                return true;
            }
            var action = e.Action;
            switch (action)
            {
                case MotionEventActions.Down:
                    _currentStroke.Path.MoveTo(e.GetX(), e.GetY());
                    break;

                case MotionEventActions.Move:
                    // Move events batch intermediate samples, and adding those historical points
                    // first keeps fast strokes smooth instead of jagged.
                    for (var i = 0; i < e.HistorySize; i++)
                    {
                        _currentStroke.Path.LineTo(e.GetHistoricalX(i), e.GetHistoricalY(i));
                    }
                    _currentStroke.Path.LineTo(e.GetX(), e.GetY());
                    Invalidate();
                    break;

                case MotionEventActions.Up:
                    _currentStroke.Path.LineTo(e.GetX(), e.GetY());
                    Invalidate();
                    break;
            }
            return true;
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            var matrix = new Matrix();
            // Scales the stored paths along with the view. For example, going from 400x300 to
            // 800x600 gives factors of 2 and 2.
            matrix.SetScale((float)w / oldw, (float)h / oldh);
            foreach (var stroke in _strokes)
            {
                stroke.Path.Transform(matrix);
            }
            Invalidate();
        }

        private class Stroke
        {
            public Path Path;
            public Paint Paint;
        }
    }
}
