/*
 * Converts temperatures between Celsius and kelvin values held in hundredths of a kelvin.
 */
namespace Server.Helmets.Query.Repository.Mappers;

public static partial class MapSensors
{
    /// <summary>
    /// For example, 29815 becomes 298.15 minus 273.15, giving 25.
    /// </summary>
    private static decimal Kelvin2Celsius(decimal kelvin) => kelvin / koef - AbsZero;
    private static decimal Celsius2Kelvin(decimal celsius) => (celsius + AbsZero) * koef;
    private static readonly decimal AbsZero = 273.15m;
    private static readonly decimal koef = 100.00m;
}
