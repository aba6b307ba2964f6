// Stand-in for the Android host's namespaces that the game's files name in `using` lines.
// Nothing in them is called; on the phone Xamarin.Android supplies them.
namespace Android.OS
{
}

namespace Android.Util
{
}

namespace Android.Media
{
}

namespace Android.Text.Method
{
}

namespace Java.IO
{
}
