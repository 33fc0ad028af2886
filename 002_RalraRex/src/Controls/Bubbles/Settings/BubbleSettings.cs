// DaysRemainingPopup.cs imports this namespace but uses no type from it.
namespace RalraRex.Controls.Bubbles.Settings
{
}
