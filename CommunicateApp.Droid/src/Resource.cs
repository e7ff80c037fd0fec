/*
 * Exposes the generated Android resource constants under this app's namespace through inheritance.
 */
namespace CommunicateApp.Droid
{
	public class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant
	{
	}
}
