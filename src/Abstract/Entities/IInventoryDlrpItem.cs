/*
 * Declares one Dlrp record with three groups of fields. It holds Radar and Marker values, signal
 * fields and a raw payload with its Size. It holds per-device fields such as Motion, Shock, Fall,
 * Sos, Battery, Temperature and the version parts. It also holds fields named Freq, Chan, Rfch,
 * Modu, Datr, Codr, Lsnr and Foff.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryDlrpItem : IInventorySpecific
{
	long Radar { get; set; }
	long Marker { get; set; }
	/// <summary>
	/// Rssis and Rssi are two separate int fields, so keep both when mapping.
	/// </summary>
	int Rssis { get; set; }
	int Rssi { get; set; }
	uint Size { get; set; }
	byte[] Data { get; set; }
	byte TypePacket { get; set; }
	byte Sync { get; set; }
	ushort DeviceId { get; set; }
	ushort MarkerId { get; set; }
	byte Motion { get; set; }
	byte Shock { get; set; }
	byte Fall { get; set; }
	byte Sos { get; set; }
	byte Battery { get; set; }
	byte Temperature { get; set; }
	byte VersionMajor { get; set; }
	byte VersionMinor { get; set; }
	/// <summary>
	/// Ts, Tmst and Ftime are all uint, so none of them can hold a negative value.
	/// </summary>
	uint Ts { get; set; }
	uint Tmst { get; set; }
	uint Ftime { get; set; }
	uint Chan { get; set; }
	uint Rfch { get; set; }
	float Freq { get; set; }
	int Mid { get; set; }
	int Stat { get; set; }
	string Modu { get; set; }
	string Datr { get; set; }
	string Codr { get; set; }
	float Lsnr { get; set; }
	int Foff { get; set; }
}
