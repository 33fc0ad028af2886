/*
 * Empty reply type with no fields.
 */
namespace EvveLio.Request.RequestObjects
{
    public class SetDeviceStateResponse
    {
    }
}
