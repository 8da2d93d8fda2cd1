/*
 * Describes a reason for ignoring an item, keyed by a one-byte Id, so at most 256 ids, and given a
 * title.
 */
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Interfaces;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Interfaces
{
    public interface IIgnoreReason
    {
        byte Id { get; set; }
        string Title { get; set; }
    }
}
