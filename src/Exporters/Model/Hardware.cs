/*
 * Plain data type describing a hardware item by Guid, manufacturer, model and a numeric hint.
 */
using System;
using Newtonsoft.Json;

namespace Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Exporters.Model
{
    public class Hardware
    {
        public Guid Id { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public ushort TypeHint { get; set; }
    }
}
