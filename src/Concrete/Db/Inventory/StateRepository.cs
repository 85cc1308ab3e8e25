/*
 * Reads, checks, writes and cancels rows of one ClickHouse table that holds inventory metrics per
 * serial. MetricsByInventoryTypeHelper.Index links each entity type T to its metric names. Read
 * methods turn a MetricsRequest into SQL text through the helper and run it through the shared
 * repository on the inherited connection. Unless told not to, they then fill each row's Comment
 * from the separate comment repository. The Comment column is left out of every select and insert,
 * so comments are joined in memory after reading. Deletion uses either SQL DELETE statements or
 * DeleteVCMTAsync, which inserts cancelling copies with Sign -1 page by page.
 */
using System.Data;
using AutoMapper;
using Server.Helmets.Query.Repository.Abstract;
using Server.Helmets.Query.Repository.Abstract.Db;
using Server.Helmets.Query.Repository.Abstract.Db.Inventory;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.Repository.Models;
using Server.Helmets.Query.SDK.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Server.Helmets.Query.Repository.Concrete.Db.Inventory;

/// <summary>
/// Репозиторий для записи "состояния" головного убора
/// </summary>
public class StateRepository : ClickhouseConnection, IStateRepository, IBulkInsert
{
    /// <summary>
    /// Every method targets this one table. Reads add FINAL so ClickHouse returns rows as the table
    /// engine would merge them, not raw unmerged parts.
    /// </summary>
    private const string _table = "inventory.State_v2";
    /// <summary>
    /// These messages go into ArgumentNullException even when the argument exists but cannot be
    /// used, such as a request with no time bound and no Where.
    /// </summary>
    private const string ErrorParamsFromTo = "<From>, <To> and <Where> is not defined";
    private const string ErrorParamsEventTime = "EventTime not defined";
    private const string ErrorParamsListFields = "List of fields is empty";
    private const string ErrorParamsSerial = "Serial not defined";
    private const string ErrorParamsStateField = "State field is empty";
    /// <summary>
    /// Comment is removed from generated column lists and from bulk inserts. ApplyCommentsAsync
    /// fills it after the read.
    /// </summary>
    private readonly List<string> _excludeFields = ["Comment"];
    private readonly IClickhouseHelper _helper;
    private readonly IClickhouseRepository _repo;
    /// <summary>
    /// Source of comment rows, which are matched to metric rows by Serial, Metrics and EventTime.
    /// </summary>
    private readonly IReferenceRepository<Comment> _commentRepo;
    private readonly IMapper _mapper;

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="settings">Настройки подключения</param>
    /// <param name="mapper">Маппер</param>
    /// <param name="helper">Хелпер</param>
    /// <param name="repo">Репозиторий</param>
    /// <param name="commentRepo">Репозиторий комментариев</param>
    public StateRepository(ClickhouseSettings settings, IMapper mapper
        , IClickhouseHelper helper, IClickhouseRepository repo, IReferenceRepository<Comment> commentRepo) : base(settings)
    {
        _helper = helper;
        _repo = repo;
        _commentRepo = commentRepo;
        _mapper = mapper;
    }

    /// <inheritdoc />
    public async Task<IEnumerable<T>> GetMetricsAsync<T>(long serial, DateTimeOffset? dateFrom, DateTimeOffset? dateTo = null, int? take = null, int? skip = null) where T : class, IInventorySpecificMetrics, new()
    {
        // Wraps one serial into a request and always asks for comments.
        return await GetMetricsAsync<T>(new MetricsRequest{ 
            Serials = [serial], From = dateFrom, To = dateTo, Take = take, Skip = skip 
        }, true);
    }


    /// <inheritdoc />
    public async Task<IEnumerable<T>> GetMetricsAsync<T>(MetricsRequest request, bool withComments = true) where T : class, IInventorySpecificMetrics, new()
    {
        ArgumentNullException.ThrowIfNull(request, nameof(request));
        // At least one of the four time bounds or a Where text is required, so a request with no
        // bound is refused before any SQL is built.
        if (!request.From.HasValue && !request.To.HasValue && !request.ReceivedTimeFrom.HasValue 
            && !request.ReceivedTimeTo.HasValue && string.IsNullOrEmpty(request.Where))
            throw new ArgumentNullException(nameof(request), ErrorParamsFromTo);

        // Columns of T without Comment. An empty result means T has nothing to select.
        var select = _helper.GetNamesEscaped<T>(_excludeFields);
        if (string.IsNullOrEmpty(select))
            throw new ArgumentNullException(nameof(request), ErrorParamsListFields);
        
        var query = $"SELECT {select} FROM {_table} FINAL";

        // The helper's WHERE text is checked again, because a request can pass the check above and
        // still produce nothing.
        var where = _helper.GetWhereFromRequest(request);
        if (string.IsNullOrEmpty(where))
            throw new ArgumentNullException(nameof(request), ErrorParamsFromTo);
        
        // When the type lists metric names, an extra AND condition limits rows to those metrics.
        if (MetricsByInventoryTypeHelper.Index[typeof(T).Name].Metrics is { Count: > 0 } compatible)
            where += " AND " + _helper.GetWhereMetrics(compatible);
        
        query += " WHERE " + where;
        // OrderBy is appended as given, after the WHERE clause.
        if (!string.IsNullOrEmpty(request.OrderBy)) query += " ORDER BY " + request.OrderBy;

        // The helper turns Take and Skip into the limit part of the query.
        query += _helper.GetLimitFromRequest(request);

        var result = await _repo.QueryAsync<T>(connection, query);

        // Comments are written into the objects of the returned collection itself.
        if (withComments) await CheckCommentsAsync(result);
        return result;
    }

    /// <inheritdoc />
    public async Task<IEnumerable<T>> GetLastMetricsAsync<T>(MetricsRequest request, bool withComments = true) where T : class, IInventorySpecificMetrics, new()
    {
        // Passes no extra grouping columns, so the latest row is found per Serial and Metrics
        // only.
        return await GetLastMetricsAsync<T>(request, null, withComments);
    }

    /// <inheritdoc />
    public async Task<IEnumerable<T>> GetLastMetricsAsync<T>(MetricsRequest request, List<string>? groupAdd, bool withComments = true) where T : class, IInventorySpecificMetrics, new()
    {
        ArgumentNullException.ThrowIfNull(request, nameof(request));

        // Matches the table alias s used in both queries below.
        const string prefix = "s.";
        var groupby = new List<string>{ "Serial", "Metrics" };
        // Caller columns are added after the two fixed ones. For example, groupAdd ["X"] gives grp
        // "s.Serial,s.Metrics,s.X".
        if (groupAdd != null && groupAdd.Count != 0) groupby.AddRange(groupAdd);
        var grp = string.Join(',', groupby.Select(x => prefix + x));
        var where = _helper.GetWhereFromRequest(request, prefix);
        if (string.IsNullOrEmpty(where))
            throw new ArgumentNullException(nameof(request), ErrorParamsFromTo);

        // First pass. argMax of EventTime keyed by itself is its maximum, so each group yields its
        // newest EventTime.
        var query = $"""
                     -- StateRepository, Get last EventTimes
                     SELECT {grp}, argMax(s.EventTime, s.EventTime) AS EventTime
                       FROM {_table} s FINAL
                      WHERE {where}
                      GROUP BY {grp}
                     """;
        var arEvents = await _repo.QueryAsync<LastEventTime>(connection, query);
        // No groups means nothing matched, so the second query is skipped and an empty sequence is
        // returned.
        if (arEvents == null || !arEvents.Any()) return [];

        // The mapped copy leaves the caller's request unchanged. Its window is narrowed to the
        // span of the newest times. If serial 1's newest row is at 10:00 and serial 2's at 10:05,
        // From becomes 10:00 and To becomes 10:05.
        var req2 = _mapper.Map<MetricsRequest>(request);
        req2.From = arEvents.Select(x => x.EventTime).Min();
        req2.To = arEvents.Select(x => x.EventTime).Max();

        var compatible = MetricsByInventoryTypeHelper.Index[typeof(T).Name].Metrics;
        // Получить все возможные метрики
        var argMaxName = "EventTime";
        // Second pass. The helper builds the column list from the group columns, the excluded
        // fields, the key name EventTime and the prefix.
        var names = _helper.GetArgMaxNames<T>(groupby, _excludeFields, argMaxName, prefix);
        if (string.IsNullOrEmpty(names))
            throw new ArgumentNullException(nameof(request), ErrorParamsListFields);

        query = $"""
                 -- StateRepository, Get last metrics
                 SELECT {names} FROM {_table} s FINAL WHERE
                 """;

        where = _helper.GetWhereFromRequest(req2, prefix);
        // This WHERE comes from req2, so it covers the narrowed window instead of the caller's
        // original bounds.
        if (string.IsNullOrEmpty(where))
            throw new ArgumentNullException(nameof(request), ErrorParamsFromTo);
        // Same metric restriction as in GetMetricsAsync, with the alias prefix added.
        if (compatible is { Count: > 0 })
            where += " AND " + _helper.GetWhereMetrics(compatible, prefix);
        
        query += $" {where}";
        // Grouping by the same columns as the first pass gives one row per group.
        query += $" GROUP BY {grp}";
        query += $" ORDER BY {prefix}Serial";

        var result = await _repo.QueryAsync<T>(connection, query);
        
        // Comments are applied to the final rows, not to the first-pass rows.
        if (withComments) await CheckCommentsAsync(result);
        return result;
    }
    
    /// <summary>
    /// Maps T by name to a concrete entity type so that ApplyCommentsAsync, which also needs
    /// IInventoryComment, can be called. Types not listed get no comments. A failed cast becomes an
    /// empty sequence, which ApplyCommentsAsync skips.
    /// </summary>
    private async Task CheckCommentsAsync<T>(IEnumerable<T> items) where T : class, IInventorySpecificMetrics, new()
    {
        switch (typeof(T).Name)
        {
            case nameof(InventoryDangerZone):
                await ApplyCommentsAsync(items as IEnumerable<InventoryDangerZone> ?? []);
                break;
            case nameof(InventoryFall):
                await ApplyCommentsAsync(items as IEnumerable<InventoryFall> ?? []);
                break;
            case nameof(InventoryOutOfRange):
                await ApplyCommentsAsync(items as IEnumerable<InventoryOutOfRange> ?? []);
                break;
            case nameof(InventoryShock):
                await ApplyCommentsAsync(items as IEnumerable<InventoryShock> ?? []);
                break;
            case nameof(InventorySos):
                await ApplyCommentsAsync(items as IEnumerable<InventorySos> ?? []);
                break;
            case nameof(InventoryChargeOn):
                await ApplyCommentsAsync(items as IEnumerable<InventoryChargeOn> ?? []);
                break;
            case nameof(InventoryChargeOff):
                await ApplyCommentsAsync(items as IEnumerable<InventoryChargeOff> ?? []);
                break;
            case nameof(InventoryChargeLow):
                await ApplyCommentsAsync(items as IEnumerable<InventoryChargeLow> ?? []);
                break;
            case nameof(InventoryWentOnline):
                await ApplyCommentsAsync(items as IEnumerable<InventoryWentOnline> ?? []);
                break;
            case nameof(InventoryWentOffline):
                await ApplyCommentsAsync(items as IEnumerable<InventoryWentOffline> ?? []);
                break;
            case nameof(InventoryPutOn):
                await ApplyCommentsAsync(items as IEnumerable<InventoryPutOn> ?? []);
                break;
            case nameof(InventoryTakeOff):
                await ApplyCommentsAsync(items as IEnumerable<InventoryTakeOff> ?? []);
                break;
            case nameof(InventoryChargeEvents):
                await ApplyCommentsAsync(items as IEnumerable<InventoryChargeEvents> ?? []);
                break;
            case nameof(InventoryWentOnOff):
                await ApplyCommentsAsync(items as IEnumerable<InventoryWentOnOff> ?? []);
                break;
            case nameof(InventoryPutEvents):
                await ApplyCommentsAsync(items as IEnumerable<InventoryPutEvents> ?? []);
                break;
            case nameof(InventoryState):
                await ApplyCommentsAsync(items as IEnumerable<InventoryState> ?? []);
                break;
            case nameof(InventoryIncident):
                await ApplyCommentsAsync(items as IEnumerable<InventoryIncident> ?? []);
                break;
            case nameof(InventoryLookupCondition):
                await ApplyCommentsAsync(items as IEnumerable<InventoryLookupCondition> ?? []);
                break;
        }
    }

    private async Task ApplyCommentsAsync<T>(IEnumerable<T> items)
        where T : class, IInventorySpecific, IInventoryMetrics, IInventoryComment, new()
    {
        // An empty input returns at once, so the comment repository is never queried for nothing.
        if (items == null || !items.Any()) return;
        
        // One comment query covers all items. For example, items at 09:00 and 11:30 for serials 5,
        // 5 and 7 give Serials [5,7], From 09:00 and To 11:30.
        var filter = new MetricsRequest
        {
            Serials = items.Select(x => x.Serial).Distinct().ToArray(), 
            From = items.Select(x => x.EventTime).Min(),
            To = items.Select(x => x.EventTime).Max()
        };
        // The comment repository may return rows that match no item inside this window. The
        // per-item filter below discards them.
        var comments = await _commentRepo.GetMetricsAsync(filter);
        if (comments == null || !comments.Any()) return;
        foreach (var item in items)
        {
            // A match needs exactly the same Serial, Metrics and EventTime. When several comments
            // match, the one with the latest ReceivedTime wins.
            var comment = comments
                .Where(x => x.Serial == item.Serial)
                .Where(x => x.Metrics == item.Metrics)
                .Where(x => x.EventTime == item.EventTime)
                .OrderByDescending(x => x.ReceivedTime)
                .Select(x => x.Text).FirstOrDefault();
            // Empty or missing text keeps whatever Comment the item already had.
            if (!string.IsNullOrEmpty(comment)) item.Comment = comment;
        }
    }
    
    /// <inheritdoc />
    public async Task<bool> MetricsExistsAsync<T>(T sensor, int thresholdMsec = 0) where T : class, IInventorySpecificMetrics, new()
    {
        ArgumentNullException.ThrowIfNull(sensor, nameof(sensor));
        // Only the first metric name of T is checked, even if the type lists more.
        var metrics = MetricsByInventoryTypeHelper.Index[typeof(T).Name].Metrics.First();

        string where;
        // A zero threshold means the timestamp must match exactly.
        if (thresholdMsec == 0)
        {
            where = "EventTime=" + _helper.GetDateTime64UTC(sensor.EventTime);
        }
        else
        {
            // The sign of the threshold is ignored. Both 500 and -500 turn an EventTime of
            // 12:00:00.000 into the inclusive window 11:59:59.500 to 12:00:00.500.
            if (thresholdMsec < 0) thresholdMsec = -thresholdMsec;
            where = "EventTime>=" + _helper.GetDateTime64UTC(sensor.EventTime.AddMilliseconds(-thresholdMsec)) +
                    " AND EventTime<=" + _helper.GetDateTime64UTC(sensor.EventTime.AddMilliseconds(thresholdMsec));
        }

        // LIMIT 1 is enough, because only the presence of a row matters.
        var query = $"""
                     -- StateRepository, MetricsExistsAsync
                     SELECT Serial
                       FROM {_table} FINAL
                      WHERE Serial={sensor.Serial}
                        AND Metrics='{metrics}'
                        AND {where}
                      LIMIT 1
                     """;
        var result = await _repo.QueryAsync<T>(connection, query);
        
        // A null result counts as "not found".
        return result != null && result.Any();
    }

    /// <inheritdoc />
    public Task<IEnumerable<T>> GetNextMetricsAsync<T>(long serial, DateTimeOffset eventTime, bool notUnknown = false) where T : class, IInventorySpecificMetrics, new()
    {
        // Serial 0 and DateTimeOffset.MinValue are treated as missing arguments.
        if (serial == default) throw new ArgumentNullException(nameof(serial), ErrorParamsSerial);
        if (eventTime == DateTimeOffset.MinValue) throw new ArgumentNullException(nameof(eventTime), ErrorParamsEventTime);

        var t = typeof(T).Name;
        var metrics = MetricsByInventoryTypeHelper.Index[t].Metrics.First();
        var stateField = MetricsByInventoryTypeHelper.Index[t].StateField;
        // Skipping Unknown states needs the type's state column name, so that option is refused
        // without one.
        if (notUnknown && string.IsNullOrEmpty(stateField)) throw new ArgumentNullException(t, ErrorParamsStateField);
        var names = _helper.GetNamesEscaped<T>(_excludeFields);
        if (string.IsNullOrEmpty(names)) throw new ArgumentNullException(t, ErrorParamsListFields);
        var query = $"SELECT {names} FROM {_table} FINAL WHERE Serial={serial} AND Metrics='{metrics}'";
        // The comparison is strict, so a row at exactly eventTime is not returned.
        query += " AND EventTime>" + _helper.GetDateTime64UTC(eventTime);
        if (notUnknown) query += "AND " + stateField + "<>'Unknown'";
        // Ascending order with LIMIT 1 returns at most one row, the earliest one after eventTime.
        query += " ORDER BY EventTime LIMIT 1";
        
        return _repo.QueryAsync<T>(connection, query);
    }
    
    /// <inheritdoc />
    public Task<IEnumerable<T>> GetPrevMetricsAsync<T>(long serial, DateTimeOffset eventTime, bool notUnknown = false) where T : class, IInventorySpecificMetrics, new()
    {
        // Same checks as GetNextMetricsAsync.
        if (serial == default) throw new ArgumentNullException(nameof(serial), ErrorParamsSerial);
        if (eventTime == DateTimeOffset.MinValue) throw new ArgumentNullException(nameof(eventTime), ErrorParamsEventTime);
        
        var t = typeof(T).Name;
        var metrics = MetricsByInventoryTypeHelper.Index[t].Metrics.First();
        var stateField = MetricsByInventoryTypeHelper.Index[t].StateField;
        if (notUnknown && string.IsNullOrEmpty(stateField)) throw new ArgumentNullException(t, ErrorParamsStateField);
        var names = _helper.GetNamesEscaped<T>(_excludeFields);
        if (string.IsNullOrEmpty(names)) throw new ArgumentNullException(t, ErrorParamsListFields);
        var query = $"SELECT {names} FROM {_table} FINAL WHERE Serial={serial} AND Metrics='{metrics}'";
        // Strictly earlier rows only.
        query += " AND EventTime<" + _helper.GetDateTime64UTC(eventTime);
        if (notUnknown) query += "AND " + stateField + "<>'Unknown'";
        // Descending order with LIMIT 1 returns the latest row before eventTime.
        query += " ORDER BY EventTime DESC LIMIT 1";
        
        return _repo.QueryAsync<T>(connection, query);
    }
    
    /// <inheritdoc />
    public Task BulkInsertAsync<T>(T[] items) where T : class, IInventorySpecific, new()
    {
        // Comment is left out, so comment text on items is not stored in this table.
        return _repo.BulkInsertAsync(connection, _table, items, _excludeFields);
    }

    /// <inheritdoc />
    public Task DeleteAsync<T>(MetricsRequest request) where T : class, IInventorySpecificMetrics, new()
    {
        ArgumentNullException.ThrowIfNull(request, nameof(request));
        // Same bound rule as reads, so a delete without any bound is refused.
        if (!request.From.HasValue && !request.To.HasValue && !request.ReceivedTimeFrom.HasValue 
            && !request.ReceivedTimeTo.HasValue && string.IsNullOrEmpty(request.Where))
            throw new ArgumentNullException(nameof(request), ErrorParamsFromTo);

        // The typed delete only removes rows of the first metric name of T.
        var metrics = MetricsByInventoryTypeHelper.Index[typeof(T).Name].Metrics.First();
        // There is no FINAL here. The condition applies to the stored rows directly.
        var query = $"DELETE FROM {_table} WHERE Metrics='{metrics}'";

        var where = _helper.GetWhereFromRequest(request);
        if (string.IsNullOrEmpty(where))
            throw new ArgumentNullException(nameof(request), ErrorParamsFromTo);
        
        query += " AND " + where;

        return _repo.QueryAsync(connection, query);
    }
    
    /// <inheritdoc />
    public Task DeleteAsync(MetricsRequest request)
    {
        ArgumentNullException.ThrowIfNull(request, nameof(request));
        if (!request.From.HasValue && !request.To.HasValue && !request.ReceivedTimeFrom.HasValue 
            && !request.ReceivedTimeTo.HasValue && string.IsNullOrEmpty(request.Where))
            throw new ArgumentNullException(nameof(request), ErrorParamsFromTo);

        // The untyped delete removes matching rows of every metric.
        var query = $"DELETE FROM {_table}";

        var where = _helper.GetWhereFromRequest(request);
        if (string.IsNullOrEmpty(where))
            throw new ArgumentNullException(nameof(request), ErrorParamsFromTo);
        
        // The helper's WHERE alone decides which rows go, so its non-empty check above is what
        // stops a bare DELETE.
        query += " WHERE " + where;

        return _repo.QueryAsync(connection, query);
    }

    /// <inheritdoc />
    public async Task DeleteVCMTAsync(MetricsRequest request, int limit = 100_000)
    {
        ArgumentNullException.ThrowIfNull(request, nameof(request));
        if (!request.From.HasValue && !request.To.HasValue && !request.ReceivedTimeFrom.HasValue 
            && !request.ReceivedTimeTo.HasValue && string.IsNullOrEmpty(request.Where))
            throw new ArgumentNullException(nameof(request), ErrorParamsFromTo);

        // A mapped copy with a fixed sort order, so each page is read in a stable sequence.
        var req = _mapper.Map<MetricsRequest>(request);
        req.OrderBy = "EventTime, Serial, Metrics, ReceivedTime";

        // Cancelled rows leave the FINAL read, so every page is read from the start.
        while (true)
        {
            // Skip stays at 0 on every pass, because cancelled rows no longer appear in the FINAL
            // read.
            req.Skip = 0;
            req.Take = limit;

            // Goes through GetMetricsAsync, so the metric filter for InventoryStateVCMT and
            // comment loading both apply.
            var items = await GetMetricsAsync<InventoryStateVCMT>(req);
            foreach (var i in items)
            {
                // Each read row is sent back with Sign -1 and a fresh InsertAt, so the table can
                // cancel it against the original.
                i.Sign = -1;
                i.InsertAt = DateTime.UtcNow;
            }

            // An empty page still causes a BulkInsertAsync call, with an empty array.
            await BulkInsertAsync(items.ToArray());
            
            // A short page ends the loop. With limit 100000 and 250000 rows, pages of 100000,
            // 100000 and 50000 are handled, and the loop stops after the third.
            if (items.Count() != limit) break;
        }
    }
    
    /// <inheritdoc />
    public Task<IEnumerable<T>> QueryAsync<T>(string query, Dictionary<string, object>? parameters) where T : class, new()
    {
        // Runs caller-given SQL and parameters on this repository's connection, unchanged.
        return _repo.QueryAsync<T>(connection, query, parameters);
    }

    /// <inheritdoc />
    public Task<IEnumerable<long>> QueryAsync(string query, Dictionary<string, object>? parameters)
    {
        // Same pass-through, with each row read as a long.
        return _repo.QueryAsync(connection, query, parameters);
    }
    
    /// <inheritdoc />
    public async Task<IEnumerable<SerialsForProcessed>> GetForProcessingAsync(DateTimeOffset from, DateTimeOffset to, long[] serials)
    {
        // Each row is expanded into one row per geofence id through arrayJoin. arrayPushFront adds
        // id 0, so every serial with rows in the half-open window [from, to) also appears under
        // GeofenceId 0. groupUniqArray then collects the distinct serials for each id.
        var query = $"""
                     -- StateRepository, GetForProcessingAsync
                       WITH {_helper.GetDateTimeUTC(from)} AS _from,
                            {_helper.GetDateTimeUTC(to)} AS _to
                     SELECT GeofenceId, groupUniqArray(Serial) AS Serials
                       FROM (SELECT Serial, arrayJoin(arrayPushFront(LocationGeofences, 0)) AS GeofenceId
                               FROM {_table} FINAL
                              WHERE EventTime >= _from
                                AND EventTime < _to
                                AND {_helper.GetWhereSerials(serials)}
                              ORDER BY Serial)
                      GROUP BY ALL
                      ORDER BY ALL
                     """;
        return await _repo.QueryAsync<SerialsForProcessed>(connection, query);
    }
    
    /// <summary>
    /// Row shape of the first pass of GetLastMetricsAsync: a group key and its newest EventTime.
    /// </summary>
    private class LastEventTime
    {
        public long Serial { get; set; }
        public DateTimeOffset EventTime { get; set; }
        public Metrics Metrics { get; set; }
    }
}
