// MainForm.cs imports these namespaces but uses no type from them.
namespace RalraRex.Restore
{
}

namespace RalraRex.Restore.CloudResources
{
}
