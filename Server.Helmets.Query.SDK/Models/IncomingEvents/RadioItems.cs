// Radio items reported by a helmet: BLE advertisements and DLRP packets (the SDK's incoming device messages, written here with what src/ uses).
using Google.Protobuf;

namespace Server.Helmets.Query.SDK.Models.IncomingEvents;

/// <summary>
/// One BLE advertisement; Data starts as ByteString.Empty rather than null, so its Length can be
/// read without a null check.
/// </summary>
public class BleItem
{
    public long Address { get; set; }
    public ByteString Data { get; set; } = ByteString.Empty;
    public int Rssi { get; set; }
    public int TimeOffset { get; set; }
}

/// <summary>
/// One DLRP packet: Radar and Marker are 64-bit ids, and every other field is a plain value with no
/// checks or conversions in this class.
/// </summary>
public class DlrpItem
{
    public long Radar { get; set; }
    public long Marker { get; set; }
    public int Rssis { get; set; }
    public int Rssi { get; set; }
    public uint Size { get; set; }
    /// <summary>
    /// Starts as ByteString.Empty like BleItem.Data, so an unset payload is empty rather than null.
    /// </summary>
    public ByteString Data { get; set; } = ByteString.Empty;
    public uint TypePacket { get; set; }
    public uint Sync { get; set; }
    public uint DeviceId { get; set; }
    public uint MarkerId { get; set; }
    public uint Motion { get; set; }
    public uint Shock { get; set; }
    public uint Fall { get; set; }
    public uint Sos { get; set; }
    public uint Battery { get; set; }
    public uint Temperature { get; set; }
    public uint VersionMajor { get; set; }
    public uint VersionMinor { get; set; }
    public uint Ts { get; set; }
    public uint Tmst { get; set; }
    public uint Ftime { get; set; }
    public uint Chan { get; set; }
    public uint Rfch { get; set; }
    public float Freq { get; set; }
    public int Mid { get; set; }
    public int Stat { get; set; }
    /// <summary>
    /// Modu, Datr and Codr default to empty strings and are null only if a caller assigns null.
    /// </summary>
    public string Modu { get; set; } = "";
    public string Datr { get; set; } = "";
    public string Codr { get; set; } = "";
    public float Lsnr { get; set; }
    public int Foff { get; set; }
}
