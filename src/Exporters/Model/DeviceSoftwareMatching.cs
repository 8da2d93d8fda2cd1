/*
 * Plain data type pairing a software Guid with a device identifier string.
 */
using System;
using Newtonsoft.Json;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters.Model
{
    public class DeviceSoftwareMatching
    {
        public Guid SoftwareId { get; set; }
        public string DeviceId { get; set; }
    }
}
