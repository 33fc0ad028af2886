// Namespaces the panels and popups import without using a type from them.
namespace RalraRex.Messages
{
}

namespace RalraRex.Licence
{
}

namespace RalraRex.Popups.Panels
{
}

namespace ConvertXralDLL
{
}
