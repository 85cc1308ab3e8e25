	/*
	 * Holds GNSS settings: an AlarmDelay property that defaults to 360, and a KmHPrecision field
	 * that defaults to 1000.
	 */
	using Server.Helmets.Query.Repository.Abstract.Db.Inventory;
	using Server.Helmets.Query.Repository.Abstract.Helpers;
	using Server.Helmets.Query.Repository.Abstract.SensorEvents;
	using Server.Helmets.Query.Repository.Entities.Db.Inventory;
	using Server.Helmets.Query.SDK.Enums;
	using Server.Helmets.Query.SDK.Models.Requests;
	using Server.Helmets.Query.SDK.Models.Responses;
	
	namespace Server.Helmets.Query.Repository.Concrete.SensorEvents;
	
	public record GnssSettings
	{
	    public int AlarmDelay { get; set; } = 360;
	    /// <summary>
	    /// Unlike AlarmDelay, this is a public field rather than a property.
	    /// </summary>
	    public float KmHPrecision = 1_000;
	}
