/*
 * Defines two private double constants inside the static partial MapSensors class.
 */
using Google.Protobuf;
using NetTopologySuite.IO;
using Server.Lib.Geo;

namespace Server.Helmets.Query.Repository.Mappers;

public static partial class MapSensors
{
    private const double geoDecimals = 1e7;
    private const double speedDecimals = 1000;
}
