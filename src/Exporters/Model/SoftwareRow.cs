/*
 * Plain data type linking a software Guid and a hash string to a device identifier.
 */
using System;
using Newtonsoft.Json;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters.Model
{
    public class SoftwareRow
    {
        public Guid SoftwareId { get; set; }
        public string SoftwareMd5Hash { get; set; }
        public string DeviceId { get; set; }
    }
}
