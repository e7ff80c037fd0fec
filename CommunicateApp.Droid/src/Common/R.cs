namespace CommunicateApp.Droid.Common
{
	/// <summary>
	/// The generated resource constants under the short name the custom views and dialogs use.
	/// </summary>
	public class R : global::_Microsoft.Android.Resource.Designer.ResourceConstant
	{
	}
}
