/*
 * Holds one pairing of a hardware Guid with a device identifier string.
 */
namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters.Model
{
    using System;

    public class DeviceHardwareMatching
    {
        public Guid HardwareId { get; set; }

        public string DeviceId { get; set; }
    }
}
