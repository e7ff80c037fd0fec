namespace Portal.Mobile.Shared
{
	/// <summary>
	/// The generated resource constants under the name the image editor reads its texts through.
	/// </summary>
	public class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant
	{
	}
}
