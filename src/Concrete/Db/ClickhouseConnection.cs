/*
 * Builds ClickHouse ADO connections from a settings record, adding compression, session and
 * custom-decimal options plus several extra key/value entries to the configured connection string.
 * The protected constructor gives a derived class one connection that is built and opened straight
 * away, and Dispose releases it.
 */
using System.Data.Common;
using ClickHouse.Client.ADO;

namespace Server.Helmets.Query.Repository.Concrete.Db;

public record ClickhouseSettings
{
    public string ConnectionString { get; set; } = null!;
}


public class ClickhouseConnection : IDisposable
{
    /// <summary>
    /// Opened once in the constructor and shared by derived classes for the lifetime of the
    /// instance.
    /// </summary>
    protected readonly ClickHouseConnection connection;
    private readonly ClickhouseSettings _settings;

    protected ClickhouseConnection(ClickhouseSettings settings)
    {
        _settings = settings;

        connection = GetConnection(_settings);

        // Opening here means a bad connection string or an unreachable server surfaces as an
        // exception from the constructor, before any query runs.
        connection.Open();
    }

    public void Dispose()
    {
        connection?.Dispose();
    }

    public static ClickHouseConnection GetConnection(ClickhouseSettings settings, bool compression = true, bool session = false, bool customDecimals = true)
    {
        Console.WriteLine("ClickhouseConnection.GetConnection");
        // Starts from the configured string and sets the three flags and extra entries on top of
        // it, so these values are applied whatever the settings string already holds for the same
        // keys.
        var connectionStringBuilder =
            new ClickHouseConnectionStringBuilder(settings.ConnectionString)
            {
                Compression = compression,
                UseSession = session,
                UseCustomDecimals = customDecimals,
                ["set_allow_experimental_geo_types"] = 1,
                ["set_allow_experimental_object_type"] = 1,
                ["set_output_format_json_named_tuples_as_objects"] = 1,
                ["optimize_move_to_prewhere"] = 1,
                ["optimize_move_to_prewhere_if_final"] = 1,
            };

        return new ClickHouseConnection(connectionStringBuilder.ConnectionString);
    }
}
