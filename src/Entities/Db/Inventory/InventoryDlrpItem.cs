/*
 * Plain property bag for one Dlrp packet record with no logic of its own. It holds a raw byte
 * payload with its Size, a run of single-byte fields, several uint timing and channel fields, and
 * three text fields.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryDlrpItem : InventorySpecific, IInventoryDlrpItem
{
    public long Radar { get; set; }

    public long Marker { get; set; }

    public int Rssis { get; set; }

    public int Rssi { get; set; }

    /// <summary>
    /// Size is stored separately from Data, and nothing in this class keeps it equal to
    /// Data.Length.
    /// </summary>
    public uint Size { get; set; }

    /// <summary>
    /// Data and the three string fields start as null! only to satisfy the non-nullable check. They
    /// hold null until something assigns them.
    /// </summary>
    public byte[] Data { get; set; } = null!;

    public byte TypePacket { get; set; }

    public byte Sync { get; set; }

    public ushort DeviceId { get; set; }

    public ushort MarkerId { get; set; }

    public byte Motion { get; set; }

    public byte Shock { get; set; }

    public byte Fall { get; set; }

    public byte Sos { get; set; }

    public byte Battery { get; set; }

    public byte Temperature { get; set; }

    public byte VersionMajor { get; set; }

    public byte VersionMinor { get; set; }

    public uint Ts { get; set; }

    public uint Tmst { get; set; }

    public uint Ftime { get; set; }

    public uint Chan { get; set; }

    public uint Rfch { get; set; }

    public float Freq { get; set; }

    public int Mid { get; set; }

    public int Stat { get; set; }

    public string Modu { get; set; } = null!;

    public string Datr { get; set; } = null!;

    public string Codr { get; set; } = null!;

    public float Lsnr { get; set; }

    public int Foff { get; set; }
}
