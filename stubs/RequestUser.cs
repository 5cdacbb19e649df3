// Stand-in for GALREVAN.Framework, which no registry serves: the acting user handed through the
// storage providers, none of whose members this library reads.
namespace GALREVAN.Framework.ApiUtils.Authentication
{
    public class RequestUser
    {
    }
}
