/*
 * Returns a new bitmap that copies the source and blurs either the whole image or only its top
 * half. It crops the part to blur, runs RenderScript's ScriptIntrinsicBlur from that crop into a
 * mutable copy, and then draws the original and the blurred strip onto a fresh bitmap of the same
 * size and config. The temporary bitmaps and RenderScript objects are freed before the result is
 * returned.
 */
using System;
using Android.Renderscripts;
using RenderscriptAllocation = Android.Renderscripts.Allocation;
using Element = Android.Renderscripts.Element;
using Canvas = Android.Graphics.Canvas;
using Path = Android.Graphics.Path;
using Color = Android.Graphics.Color;
using Matrix = Android.Graphics.Matrix;
using ColorMatrix = Android.Graphics.ColorMatrix;
using Bitmap = Android.Graphics.Bitmap;
using BitmapFactory = Android.Graphics.BitmapFactory;
using Android.Content;
using Android.Runtime;
using Android.Graphics;

namespace LanlaZa.Mobile.Droid.Shared.Custom
{
    [Preserve(AllMembers = true)]
    public class BlurredTransformation
    {
        private readonly Context _context;
        private readonly bool _isHalfBlur;

        /// <summary>
        /// Passed to ScriptIntrinsicBlur.SetRadius, which accepts values above 0 up to 25.
        /// </summary>
        public float Radius { get; set; } = 3f;
        public BlurredTransformation(bool isHalfBlur)
            {
            // Uses the application context, so RenderScript is not tied to any single activity.
            _context = global::Android.App.Application.Context;
            _isHalfBlur = isHalfBlur;
        }

        public Bitmap Transform(Bitmap source)
        {
            return ToBlurred(source, _context, Radius);
        }

        private Bitmap ToBlurred(Bitmap bmp, Context context, float radius)
        {
            if (bmp == null || context == null) return null;

            // Same size and config as the source, so the unblurred lower part can be copied over
            // as is.
            var result = Bitmap.CreateBitmap(bmp.Width, bmp.Height, bmp.GetConfig());
            var canvas = new Canvas(result);

            var requiredHeight = bmp.Height;

            if (_isHalfBlur)
            {
                // Integer division, so a height of 801 blurs rows 0 through 399 and leaves the
                // other 401 rows sharp.
                requiredHeight = bmp.Height / 2;
            }

            var blurTemplate = Bitmap.CreateBitmap(bmp, 0, 0, bmp.Width, requiredHeight);
            // The blur needs an output allocation separate from its input, so the crop is copied
            // into a mutable bitmap.
            var blurOutput = blurTemplate.Copy(blurTemplate.GetConfig(), true);

            var rs = RenderScript.Create(_context);
            var theIntrinsic = ScriptIntrinsicBlur.Create(rs, Element.U8_4(rs));
            var tmpIn = RenderscriptAllocation.CreateFromBitmap(rs, blurTemplate);
            var tmpOut = RenderscriptAllocation.CreateFromBitmap(rs, blurOutput);

            theIntrinsic.SetRadius(radius);
            theIntrinsic.SetInput(tmpIn);
            theIntrinsic.ForEach(tmpOut);
            tmpOut.CopyTo(blurOutput);

            rs.Destroy();

            // The original goes down first, and the blurred strip drawn at the origin then covers
            // only its top part.
            canvas.DrawBitmap(bmp, 0, 0, null);
            canvas.DrawBitmap(blurOutput, 0, 0, null);

            // Bitmap.CreateBitmap can return the source itself when the crop covers all of it, and
            // recycling that would free the caller's bitmap.
            if (!blurTemplate.Equals(bmp))
            {
                blurTemplate.Recycle();
            }
            blurOutput.Recycle();

            tmpIn.Destroy();
            tmpOut.Destroy();
            theIntrinsic.Destroy();

            return result;

        }
    }
}
