// SketchManager imports these namespaces; nothing in them is used.
namespace Nordator.Mobile.Data
{
}

namespace Nordator.Mobile.Translation
{
}
