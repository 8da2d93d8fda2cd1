/*
 * Turns an integer language identifier into a display-name string.
 */
namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Services
{
    public interface ILanguageConverter
    {
        string GetDisplayName(int language);
    }
}
