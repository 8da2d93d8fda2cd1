/*
 * A data record that pairs a byte identifier, marked as the key, with a title, each exposed under
 * a fixed data member name.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.Serialization;
using Calsafen.GalbeFen.DataHub.Collectors.Catalog.NG.Interfaces;

namespace IgnoreReasons;
internal class IgnoreReason : IIgnoreReason
{
    private byte id;
    private string title;

    [DataMember(Name = "Id")]
    [Key]
    public byte Id
    {
        get { return id; }
        set { id = value; }
    }

    [DataMember(Name = "Title")]
    public string Title { get => title; set => title = value; }
}
