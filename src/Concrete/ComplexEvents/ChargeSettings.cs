namespace Server.Helmets.Query.Repository.Concrete.ComplexEvents
{
    /// <summary> Charging Settings </summary>
    public record ChargeSettings
    {
        /// <summary> Mes delay for alarm messages </summary>
        public int AlarmDelay { get; set; } = 360; //seconds
        /// <summary> Battery charge percent for low charge alarm  </summary>
        public int LowChargePercent { get; set; } = 10;
        /// <summary> Max minutes to live </summary>
        public int MaxMinutesToLive { get; set; } = 720;
    }
}
