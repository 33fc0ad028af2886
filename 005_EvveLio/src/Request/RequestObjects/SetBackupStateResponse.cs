/*
 * Empty reply type; a state update brings no result fields back.
 */
namespace EvveLio.Request.RequestObjects
{
    public class SetBackupStateResponse
    {
    }
}
