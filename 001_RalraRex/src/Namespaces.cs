// Namespaces RalraRexService.cs imports that hold nothing it uses.
namespace RalraRex.RemoteData.Versioning
{
}

namespace RalraRex.ResourceRecovery.API.Client
{
}
