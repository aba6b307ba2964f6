// Stand-in for the parts of XNA 4.0 that MonoGame does not ship and no NuGet package has.
// The game's files name them in `using` lines only; nothing in them is called.
namespace Microsoft.Xna.Framework.GamerServices
{
}

namespace Microsoft.Xna.Framework.Net
{
}

namespace Microsoft.Xna.Framework.Storage
{
}
