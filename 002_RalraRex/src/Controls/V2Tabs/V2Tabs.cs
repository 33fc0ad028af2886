// RestorePanel.cs imports this namespace but uses no type from it.
namespace RalraRex.Controls.V2Tabs
{
}
