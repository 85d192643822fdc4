/*
 * Keys for CheckServerDataStatus; values run 0 to 2.
 */
namespace GarsaTec.Models
{
    public enum DynamicServerPageKeysEnum
    {
        LevelUpPage = 0,
        ResourcesPage,
        MoreFreeToolsPage
    }
}
