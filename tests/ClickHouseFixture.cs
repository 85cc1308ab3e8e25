using AutoMapper;
using ClickHouse.Stub;
using Server.Helmets.Query.Repository.Concrete.Db;
using Server.Helmets.Query.Repository.Concrete.Db.Inventory;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.Repository.Mappers;

namespace Server.Helmets.Query.Repository.Tests;

/// <summary>
/// Starts the ClickHouse stand-in in-process on a free loopback port with the library's schema,
/// and builds the library's classes against it as a caller does.
/// </summary>
public sealed class ClickHouseFixture : IDisposable
{
    private static long _serial = 1000;

    public ClickHouseStubServer Server { get; } = new(0, Path.Combine(AppContext.BaseDirectory, "clickhouse.sql"));
    public ClickhouseSettings Settings => new() { ConnectionString = Server.ConnectionString };
    public ClickhouseHelper Helper { get; } = new();
    public ClickhouseRepository Repo => new(Helper);
    public IMapper Mapper { get; } = new MapperConfiguration(cfg => cfg.AddProfile<MappingProfile>()).CreateMapper();
    public ReferenceRepository<Comment> Comments => new(Settings, Repo, Helper);
    public StateRepository States => new(Settings, Mapper, Helper, Repo, Comments);

    /// <summary>A serial no other test writes, so tests share the database without meeting.</summary>
    public static long NewSerial() => Interlocked.Increment(ref _serial);

    public void Dispose() => Server.Dispose();
}

[CollectionDefinition("ClickHouse")]
public class ClickHouseCollection : ICollectionFixture<ClickHouseFixture>;
