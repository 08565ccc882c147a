// Namespaces the files import for members that live elsewhere now; they hold nothing of their own.
namespace SnagitCommonDotNet.Resources
{
}

namespace SnagitCommonDotNet.FileUtilities
{
}

namespace ColorPicker.Controls
{
}
