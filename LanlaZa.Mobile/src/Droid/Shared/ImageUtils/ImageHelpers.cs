using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Java.IO;
using LanlaZa.Mobile.Droid.Shared.Custom;
using Uri = Android.Net.Uri;
using File = Java.IO.File;
using Environment = Android.OS.Environment;
using Orientation = Android.Media.Orientation;

namespace LanlaZa.Mobile.Droid.Shared.ImageUtils;

public static class ImageHelpers
{
    /// <summary>
    /// Converts a bitmap image to a byte array using JPEG format.
    /// </summary>
    /// <param name="bitmap">The bitmap image to convert.</param>
    /// <returns>A byte array representing the JPEG image.</returns>
    public static async Task<byte[]> ToJpegByte(this Bitmap bitmap)
    {
        await using var byteStream = new MemoryStream();

        await Task.Run(() => bitmap.Compress(Bitmap.CompressFormat.Jpeg, 90, byteStream));
        return byteStream.ToArray();
    }

    /// <summary>
    /// Converts a bitmap image to a byte array using PNG format.
    /// </summary>
    /// <param name="bitmap">The bitmap image to convert.</param>
    /// <returns>A byte array representing the PNG image.</returns>
    public static async Task<byte[]> ToPngByte(this Bitmap bitmap)
    {
        await using var byteStream = new MemoryStream();

        await Task.Run(() => bitmap.Compress(Bitmap.CompressFormat.Png, 100, byteStream));
        return byteStream.ToArray();
    }

    /// <summary>
    /// Converts a byte array representing an image to a Bitmap object.
    /// </summary>
    /// <param name="byteImage">The byte array representing the image.</param>
    /// <returns>A Bitmap object representing the image.</returns>
    public static async Task<Bitmap?> ToImage(this byte[]? byteImage) =>
        byteImage == null 
            ? null
            : await BitmapFactory.DecodeByteArrayAsync(byteImage, 0, byteImage.Length);

    private static async Task<Bitmap> DecodeByteArrayAsync(byte[] imageBytes, int maxDimension)
    {
        // The first pass only reads the dimensions into OutWidth and OutHeight and allocates no
        // pixels, so the sample size can be picked before the real decode.
        var options = new BitmapFactory.Options {InJustDecodeBounds = true};
        BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length, options);

        // A sample size of 4 decodes every fourth pixel in each direction, for example a 4000x3000
        // photo at maxDimension 600 decodes to 1000x750.
        options.InSampleSize = CalculateInSampleSize(options, maxDimension, maxDimension);
        // Without resetting this flag the second decode would again return no bitmap.
        options.InJustDecodeBounds = false;

        return await BitmapFactory.DecodeByteArrayAsync(imageBytes, 0, imageBytes.Length, options);
    }

    public static async Task<Bitmap?> ResizeToBitmap(this byte[] originalByteImage, int resizeToMaxDimension)=>
        await DecodeByteArrayAsync(originalByteImage, resizeToMaxDimension);

    /// <summary>
    /// Only the power-of-two decode sampling is applied here, so the result can still be up to
    /// about twice maxDimension on its shorter side.
    /// </summary>
    public static async Task<byte[]?> Modify(byte[] originalByteImage, int resizeToMaxDimension, bool blurUpperHalf)
    {
        Bitmap? newBitmap = await DecodeByteArrayAsync(originalByteImage, resizeToMaxDimension);

        if (blurUpperHalf)
            newBitmap = new BlurredTransformation(true).Transform(newBitmap);

        return await newBitmap.ToPngByte();
    }

    /// <summary>
    /// Transforms the given image by scaling it with the given scaling matrix and cropping it to the given target size.
    /// </summary>
    /// <param name="source">The bitmap representing the original image.</param>
    /// <param name="scaler">The repetitive scaling matrix.</param>
    /// <param name="targetWidth">The desired width of the image.</param>
    /// <param name="targetHeight">The desired height of the image.</param>
    /// <param name="scaleUp">Determines whether the source bitmap is upscaled, or crops if false.</param>
    /// <returns>A new bitmap representing the transformed image.</returns>
    public static Bitmap Transform(Bitmap source, Matrix? scaler, int targetWidth, int targetHeight, bool scaleUp)
    {
        // A negative delta means the source is smaller than the target in that dimension.
        int deltaX = source.Width - targetWidth;
        int deltaY = source.Height - targetHeight;

        // With upscaling off and the source smaller in some dimension, the source is drawn
        // unscaled and centred on a blank target-sized canvas.
        if (!scaleUp && (deltaX < 0 || deltaY < 0))
        {
            // For each dimension, need to center it in a bitmap / Used when scaling is turned off.
            Bitmap b2 = Bitmap.CreateBitmap(targetWidth, targetHeight, Bitmap.Config.Argb8888);
            var c = new Canvas(b2);

            // When one dimension is larger, half its excess is skipped so the middle part of the
            // source is taken.
            int deltaXHalf = Math.Max(0, deltaX / 2);
            int deltaYHalf = Math.Max(0, deltaY / 2);

            var src = new Rect(deltaXHalf, deltaYHalf, deltaXHalf + Math.Min(targetWidth, source.Width),
                deltaYHalf +
                Math.Min(targetHeight, source.Height));
            // The leftover target space is split evenly, for example a 100 wide source in a 300
            // wide target gets 100 on each side.
            int dstX = (targetWidth - src.Width()) / 2;
            int dstY = (targetHeight - src.Height()) / 2;
            var dst = new Rect(dstX, dstY, targetWidth - dstX, targetHeight - dstY);

            c.DrawBitmap(source, src, dst, null);

            return b2;
        }

        float bitmapWidth = source.Width;
        float bitmapHeight = source.Height;
        float bitmapAspectRatio = bitmapWidth / bitmapHeight;
        float wantAspectRatio = 1f * targetWidth / targetHeight;

        // determine the correct scaling matrix to scale the original bitmap to fit the targetSize
        if (bitmapAspectRatio > wantAspectRatio)
        {
            float scale = targetHeight / bitmapHeight;

            // Factors between 0.9 and 1 are skipped to avoid a resample for a small shrink, so the
            // crop then cuts up to about 10 percent from each dimension. Outside that range scaler
            // must not be null.
            if (scale is < 0.9f or > 1f)
                scaler!.SetScale(scale, scale);
            else
                scaler = null;
        }
        else
        {
            float scale = targetWidth / bitmapWidth;

            if (scale is < 0.9f or > 1f)
                scaler!.SetScale(scale, scale);
            else
                scaler = null;
        }

        // create an appropriate scaled bitmap, or default to the original if no scaling should be applied
        var b1 = scaler != null
            ? Bitmap.CreateBitmap(source, 0, 0, source.Width, source.Height, scaler, true)
            : source;

        // crop the scaled bitmap to fit within the targetSize
        int dx1 = Math.Max(0, b1.Width - targetWidth);
        int dy1 = Math.Max(0, b1.Height - targetHeight);

        // This throws if the scaled bitmap is still smaller than the target in either dimension.
        var b = Bitmap.CreateBitmap(b1, dx1 / 2, dy1 / 2, targetWidth, targetHeight);

        // The caller owns source, so only the intermediate scaled copy is recycled.
        if (b1 != source)
            b1.Recycle();

        return b;
    }

    /// <summary>
    /// Scales the provided Bitmap image to fit within the specified maximum dimension, maintaining the original aspect ratio.
    /// </summary>
    /// <param name="bitmap">The Bitmap image to be scaled.</param>
    /// <param name="maxDimension">The maximum dimension (width or height) that the Bitmap should fit within.</param>
    /// <returns>Returns a new Bitmap object that has been scaled to fit within the specified maximum dimension,
    /// while preserving the original aspect ratio.
    /// </returns>
    /// <exception cref="System.Exception">Throws an exception if there is a memory issue during the scaling process.</exception>
    public static Bitmap ScaleImage(Bitmap bitmap, int maxDimension)
    {
        // The width-to-height ratio picks the longer side, which is set to maxDimension. For
        // example 3000x2000 at 600 gives 600x400.
        float scale = 1f * bitmap.Width / bitmap.Height;
        int height;
        int width;

        if (scale < 1)
        {
            height = maxDimension;
            width = (int) Math.Round(height * scale);
        }
        else
        {
            width = maxDimension;
            height = (int) Math.Round(width / scale);
        }

        try
        {
            // The false filter flag means nearest-neighbour sampling.
            return Bitmap.CreateScaledBitmap(bitmap, width, height, false);
        }
        catch (Java.Lang.OutOfMemoryError)
        {
            // The Java out-of-memory error is rethrown as a managed exception so callers can catch
            // it.
            throw new Exception("Memory exception in ScaleImage function");
        }
    }

    /// <summary>
    /// Scales a portion of the provided Bitmap by resizing it to fit within the specified maximum dimension,
    /// while maintaining the aspect ratio of the original subset.
    /// </summary>
    /// <param name="bitmap">The bitmap image to be scaled.</param>
    /// <param name="x">The x-coordinate of the top-left corner of the subset.</param>
    /// <param name="y">The y-coordinate of the top-left corner of the subset.</param>
    /// <param name="width">The width of the subset to be scaled.</param>
    /// <param name="height">The height of the subset to be scaled.</param>
    /// <param name="maxDimension">The maximum dimension to which the subset should be scaled.</param>
    /// <returns>A new Bitmap object representing the scaled subset of the original image.</returns>
    public static Bitmap ScaleImageSubset(Bitmap bitmap, int x, int y, int width, int height, int maxDimension)
    {
        // Only the subset's aspect ratio decides the target size. For example a 400x800 subset at
        // 200 gives 100x200.
        float scale = 1f * width / height;
        int targetHeight;
        int targetWidth;

        if (scale < 1)
        {
            targetHeight = maxDimension;
            targetWidth = (int) Math.Round(targetHeight * scale);
        }
        else
        {
            targetWidth = maxDimension;
            targetHeight = (int) Math.Round(targetWidth / scale);
        }

        Matrix matrix = new Matrix();
        // The two factors can differ slightly because the target dimension is rounded.
        matrix.SetScale(1f * targetWidth / width, 1f * targetHeight / height);

        try
        {
            return Bitmap.CreateBitmap(bitmap, x, y, width, height, matrix, true);
        }
        catch (Java.Lang.OutOfMemoryError)
        {
            throw new Exception("Memory exception in ScaleImage function");
        }
    }

    public static Bitmap RotateImage(Bitmap image, int degrees)
    {
        Matrix matrix = new Matrix();
        matrix.PostRotate(degrees);

        try
        {
            // The filter flag smooths the result, and a 90 or 270 degree rotation swaps width and
            // height.
            return Bitmap.CreateBitmap(image, 0, 0, image.Width, image.Height, matrix, true);
        }
        catch (Java.Lang.OutOfMemoryError)
        {
            throw new Exception("Memory exception in RotateImage function");
        }
    }

    /// <summary>
    /// Flipped and transposed EXIF orientations, and Undefined, fall through to 0.
    /// </summary>
    public static int ConvertToDegrees(this Orientation orientation) =>
        orientation switch
        {
            Orientation.Rotate90 => 90,
            Orientation.Rotate180 => 180,
            Orientation.Rotate270 => 270,
            _ => 0
        };

    private static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
    {
        int height = options.OutHeight;
        int width = options.OutWidth;
        int inSampleSize = 1;

        // The loop doubles only while both sides stay above the limit, so the sampled image never
        // goes below the requested size on either axis.
        if (height > reqHeight || width > reqWidth)
        {
            while (height / (inSampleSize * 2) >= reqHeight && width / (inSampleSize * 2) >= reqWidth)
                inSampleSize *= 2;
        }

        return inSampleSize;
    }

    /// <summary>
    /// This reads only the Uri's path component, so it needs a Uri that points at a file path.
    /// </summary>
    public static Orientation GetOrientation(Uri url) =>
        (Orientation) new ExifInterface(url.Path!).GetAttributeInt(ExifInterface.TagOrientation,
            (int) Orientation.Undefined);

    public static Bitmap? GetImageFromPath(AssetFileDescriptor fileDescriptor, int maxDimension = int.MaxValue)
    {
        BitmapFactory.Options? options = null;

        // The default int.MaxValue means no sampling and a full-size decode.
        if (maxDimension != int.MaxValue)
        {
            options = new BitmapFactory.Options {InJustDecodeBounds = true};
            BitmapFactory.DecodeFileDescriptor(fileDescriptor.FileDescriptor, null, options);
            options.InSampleSize = CalculateInSampleSize(options, maxDimension, maxDimension);
            options.InJustDecodeBounds = false;
        }

        return BitmapFactory.DecodeFileDescriptor(fileDescriptor.FileDescriptor, null, options);
    }

    public static bool IsAnImage(AssetFileDescriptor fileDescriptor)
    {
        BitmapFactory.Options options = new BitmapFactory.Options {InJustDecodeBounds = true};
        BitmapFactory.DecodeFileDescriptor(fileDescriptor.FileDescriptor, null, options);

        // A bounds-only decode leaves the size at -1 when the data cannot be decoded as an image.
        return options.OutWidth != -1 && options.OutHeight != -1;
    }

    public static Uri? GetImageLocationFromDisk(Context context, Uri uri)
    {
        const string columnName = "_data";
        string[] column = {columnName};
        // The "_data" column gives a file path on disk. A missing column or a failed read returns
        // null.
        ICursor? cursor = context.ContentResolver!.Query(uri, column, null, null);

        if (cursor == null)
            return null;

        try
        {
            int columnIndex = cursor.GetColumnIndexOrThrow(columnName);
            // The return value is not checked, so an empty cursor ends up in the catch and gives
            // null.
            cursor.MoveToFirst();

            var path = cursor.GetString(columnIndex);

            return path == null ? null : Uri.Parse(path);
        }
        catch (Exception)
        {
            return null;
        }
        finally
        {
            cursor.Close();
        }
    }

    /// <summary>
    /// The fixed name means each call reuses the same file. CreateNewFile does nothing if the file
    /// already exists, so old content can remain.
    /// </summary>
    public static File CreateTempAttachmentFile(Context c)
    {
        File destination;

        if (c.GetExternalFilesDir(Environment.DirectoryPictures)?.CanWrite() == true)
            destination = c.GetExternalFilesDir(Environment.DirectoryPictures)!;
        else if (c.ExternalCacheDir != null)
            destination = c.ExternalCacheDir;
        else
            destination = c.CacheDir!;

        if (!destination.Exists())
            destination.Mkdirs();

        var file = new File(destination, "temp_attachment.png");
        file.CreateNewFile();
        return file;
    }

    /// <summary>
    /// Takes a screenshot of the provided View (UI element) and returns it as a Bitmap object.
    /// </summary>
    /// <param name="view">The View (UI element) to capture a screenshot of.</param>
    /// <param name="width">The desired width of the screenshot.</param>
    /// <param name="height">The desired height of the screenshot.</param>
    /// <returns>Bitmap representing the screenshot of the View.</returns>
    public static Bitmap TakeScreenshot(this View view, int width, int height)
    {
        // The view's own size is not used. A view larger than width by height is clipped.
        Bitmap image = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
        var canvas = new Canvas(image);

        var background = view.Background;

        // With no background drawable the snapshot is filled with white instead of staying
        // transparent.
        if (background != null)
        {
            background.Draw(canvas);
        }
        else
        {
            canvas.DrawColor(Color.White);
        }

        view.Draw(canvas);

        return image;
    }
}
