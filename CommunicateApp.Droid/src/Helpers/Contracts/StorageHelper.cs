/*
 * Provides activity-result contracts that obtain a photo either from a picker or from the camera,
 * plus one that requests the permissions the camera path needs. AcquirePhotoContract holds the
 * shared parsing: a subclass supplies the image URI and its orientation, then the base checks the
 * content is an image, decodes it with a size cap, rotates it upright and returns an
 * AcquiredImage. TakePhotoContract's CreateIntent and GetImageUri both resolve the same fixed temp
 * file, so the camera writes there and parsing reads it back. Permission results come back as an
 * AcquiredPermission tagged with the caller's code.
 */
using System;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Provider;
using AndroidX.Activity.Result.Contract;
using AndroidX.Core.Content;
using Java.IO;
using LanlaZa.Mobile.Droid.Shared.ImageUtils;
using Build = Android.OS.Build;
using Environment = Android.OS.Environment;
using Orientation = Android.Media.Orientation;
using Uri = Android.Net.Uri;

namespace CommunicateApp.Droid.Helpers.Contracts;

public abstract class AcquirePhotoContract : ActivityResultContract
{
	protected readonly Context Context;

	protected AcquirePhotoContract(Context context)
	{
		Context = context;
	}

	/// <summary>
	/// Returns null on cancel, an AcquiredImage holding an exception when the content is not an
	/// image, or an AcquiredImage holding the bitmap. Exceptions thrown by GetImageUri, such as a
	/// missing data path, are not caught here and reach the caller.
	/// </summary>
	public override Java.Lang.Object ParseResult(int resultCode, Intent intent)
	{
		if (resultCode == (int)Result.Canceled)
		{
			//Flagged as cancel. Indicate this to the user maybe?
			return null;
		}

		//Hold a reference to the uri that was chosen...
		Uri uri = null;

		//And the orientation of the selected image..
		Orientation orientation;

		try
		{
			//Get the URI of the resulting image
			uri = GetImageUri(intent, out orientation);

			//Try to read the file as an image
			using AssetFileDescriptor assetFileDescriptor = Context.ContentResolver.OpenAssetFileDescriptor(uri, "r");

			if (!ImageHelpers.IsAnImage(assetFileDescriptor))
			{
				//Not an image.. Tell user
				return new AcquiredImage(null, new Java.Lang.Exception(Context.Resources.GetString(Resource.String.image_selection_failed_file_not_an_image_error_message)));
			}

			uri.Dispose();

			//Get the image - but save memory - so cap its size
			var image = ImageHelpers.GetImageFromPath(assetFileDescriptor, 640);

			// The orientation found by the subclass becomes an angle in degrees; only a positive
			// angle triggers a rotation, so zero keeps the decoded bitmap as it is.
			var rotation = ImageHelpers.ConvertToDegrees(orientation);

			if (rotation > 0)
			{
				//Need to rotate image
				var rotated = ImageHelpers.RotateImage(image, rotation);
				image.Dispose(); //Release memory from original
				image = rotated;
			}

			//And done..
			return new AcquiredImage(image, null);
		}
		finally
		{
			uri?.Dispose();
		}
	}

	protected abstract Uri GetImageUri(Intent intent, out Orientation orientation);
}

/// <summary>
/// Carries the outcome of ParseResult; the code here sets either the bitmap or the exception, never
/// both.
/// </summary>
public class AcquiredImage : Java.Lang.Object
{
	public Bitmap Image { get; }
	public Exception Exception { get; }

	public AcquiredImage(Bitmap image, Exception exception)
	{
		Image = image;
		Exception = exception;
	}
}

/// <summary>
/// Uses the same action and extra names as AndroidX's own permission contract, so the activity
/// result machinery treats the intent as a runtime permission request.
/// </summary>
public class AcquirePhotoPermissionContract : ActivityResultContract
{
	public const string ACTION_REQUEST_PERMISSIONS = "androidx.activity.result.contract.action.REQUEST_PERMISSIONS";
	public const string EXTRA_PERMISSIONS = "androidx.activity.result.contract.extra.PERMISSIONS";
	public const string EXTRA_PERMISSION_GRANT_RESULTS = "androidx.activity.result.contract.extra.PERMISSION_GRANT_RESULTS";

	/// <summary>
	/// Copied into every result, whether the permissions were granted or not.
	/// </summary>
	private readonly int _code;

	public AcquirePhotoPermissionContract(int code)
	{
		_code = code;
	}

	public override Intent CreateIntent(Context context, Java.Lang.Object p1)
	{
		var intent = new Intent(ACTION_REQUEST_PERMISSIONS);

		// From API 33 (Tiramisu) only Camera is requested; on older versions the storage read and
		// write permissions are asked for as well.
		if (Build.VERSION.SdkInt >= BuildVersionCodes.Tiramisu)
		{
			intent.PutExtra(EXTRA_PERMISSIONS,
				new[] {
					Manifest.Permission.Camera
				});
		}
		else if (Build.VERSION.SdkInt >= BuildVersionCodes.S)
		{
			intent.PutExtra(EXTRA_PERMISSIONS,
				new[] {
					Manifest.Permission.WriteExternalStorage,
					Manifest.Permission.ReadExternalStorage,
					Manifest.Permission.Camera
				});
		}
		else
		{
			intent.PutExtra(EXTRA_PERMISSIONS,
				new[] {
					Manifest.Permission.WriteExternalStorage,
					Manifest.Permission.ReadExternalStorage,
					Manifest.Permission.Camera
				});
		}

		intent.PutExtra("Payload", 10);

		return intent;
	}

	public override Java.Lang.Object ParseResult(int resultCode, Intent intent)
	{
		// A non-OK result or a missing intent counts as denied.
		if (resultCode != (int)Result.Ok || intent == null)
		{
			return new AcquiredPermission(_code, false);
		}

		var grantResults = intent.GetIntArrayExtra(EXTRA_PERMISSION_GRANT_RESULTS);
		if (grantResults == null)
		{
			return new AcquiredPermission(_code, false);
		}

		// Granted only if every entry is Granted; the flag starts true, so an empty grant array
		// yields true.
		var result = true;
		for (int i = 0, size = grantResults.Length; i < size; i++)
		{
			result &= (grantResults[i] == (int)Permission.Granted);
		}

		return new AcquiredPermission(_code, result);
	}
}

public class AcquiredPermission : Java.Lang.Object
{
	public int Id { get; }
	public bool Granted { get; }

	public AcquiredPermission(int id, bool granted)
	{
		Id = id;
		Granted = granted;
	}
}

public sealed class SelectPhotoContract : AcquirePhotoContract
{
	public SelectPhotoContract(Context context)
		: base(context)
	{
	}

	/// <summary>
	/// Opens the system picker for any image type; the chosen item's URI comes back as the result's
	/// data string.
	/// </summary>
	public override Intent CreateIntent(Context context, Java.Lang.Object p1)
	{
		var intent = new Intent();
		intent.SetType("image/*");
		intent.SetAction(Intent.ActionPick);
		return intent;
	}

	protected override Uri GetImageUri(Intent intent, out Orientation orientation)
	{
		// Without a data string nothing was picked, so this throws rather than returning null.
		var data = intent?.DataString;
		if (data == null)
		{
			throw new System.Exception("Image could not be found (Data path is null)");
		}

		var uri = Uri.Parse(data);
		if (uri == null)
		{
			throw new System.Exception("Image could not be found (Parsing data path failed)");
		}

		using var path = ImageHelpers.GetImageLocationFromDisk(Context, uri);
		// If no on-disk path can be resolved for the URI, orientation falls back to Undefined.
		orientation = path != null ? ImageHelpers.GetOrientation(path) : Orientation.Undefined;

		return uri;
	}
}

public sealed class TakePhotoContract : AcquirePhotoContract
{
	public TakePhotoContract(Context context)
		: base(context)
	{
	}

	/// <summary>
	/// Appended to the package name to form the FileProvider authority, which has to match a
	/// provider declared for the app or GetUriForFile throws.
	/// </summary>
	private const string FileProviderAuthority = ".provider";

	public override Intent CreateIntent(Context context, Java.Lang.Object p1)
	{
		// The camera app writes the photo to this content URI, with read permission granted on it.
		var imageAttachment = FileProvider.GetUriForFile(context, context.ApplicationContext.PackageName + FileProviderAuthority, CreateTempAttachmentFile(context));

		var intent = new Intent(MediaStore.ActionImageCapture);
		intent.PutExtra(MediaStore.ExtraOutput, imageAttachment);
		intent.AddFlags(ActivityFlags.GrantReadUriPermission);
		return intent;
	}

	protected override Uri GetImageUri(Intent intent, out Orientation orientation)
	{
		// The camera result carries no data, so the same temp file the intent pointed to is
		// resolved again by name and read from disk.
		var uri = Uri.FromFile(CreateTempAttachmentFile(Context));
		if (uri == null)
		{
			throw new System.Exception("Image could not be found (Parsing data path failed)");
		}

		orientation = ImageHelpers.GetOrientation(uri);

		return uri;
	}

	private static File CreateTempAttachmentFile(Context c)
	{
		const string fileExtension = ".png";
		var defaultFileName = "temp_attachment";

		File storageDirectory;
		// Prefers the app's external Pictures directory when writable, then the external cache,
		// then the internal cache; CreateIntent and GetImageUri reach the same file only while
		// this choice stays the same between the two calls.
		if (c.GetExternalFilesDir(Environment.DirectoryPictures)?.CanWrite() == true)
		{
			storageDirectory = c.GetExternalFilesDir(Environment.DirectoryPictures);
		}
		else if (c.ExternalCacheDir != null)
		{
			storageDirectory = c.ExternalCacheDir;
		}
		else
		{
			//This should really never happen. The Android documentation says we will always have a protected internal storage location
			//https://developer.android.com/training/data-storage/app-specific#internal-create-cache
			storageDirectory = c.CacheDir;
		}

		if (!storageDirectory.Exists())
		{
			storageDirectory.Mkdirs();
		}

		var tmpFilePath = defaultFileName + fileExtension;
		var photo = new File(storageDirectory, tmpFilePath);

		// Java's createNewFile only creates the file when it is absent, so the call made during
		// parsing keeps what the camera wrote instead of replacing it.
		photo.CreateNewFile();

		return photo;
	}
}
