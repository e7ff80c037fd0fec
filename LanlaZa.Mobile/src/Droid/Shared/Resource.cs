namespace LanlaZa.Mobile.Droid.Shared
{
	/// <summary>
	/// The generated resource constants under this namespace; the resources are the app's
	/// (CommunicateApp.Droid/Resources, compiled by the _Microsoft.Android.Resource.Designer project).
	/// </summary>
	public class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant
	{
	}
}
