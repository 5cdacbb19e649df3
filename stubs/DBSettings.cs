// Stand-in for GALREVAN.Framework, which no registry serves: the database setting types that
// FileSettings holds, none of whose members this library reads.
namespace GALREVAN.Framework.Common.Configs
{
    public class DBSettings
    {
    }

    public class DefaultConnectionSetting
    {
    }
}
