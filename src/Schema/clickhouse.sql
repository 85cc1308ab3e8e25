-- ClickHouse schema of Server.Helmets.Query.Repository: the tables and views that src/ reads and writes.
-- Columns are the entities' public properties. Enums are stored by name, defaulting to the name of the enum's
-- default value, so that rows written through one entity type read back through any other.
CREATE DATABASE IF NOT EXISTS inventory;
CREATE DATABASE IF NOT EXISTS report;
CREATE DATABASE IF NOT EXISTS broker;

CREATE TABLE IF NOT EXISTS inventory.State_v2
(
    Serial Int64,
    EventTime DateTime64(3, 'UTC'),
    ReceivedTime DateTime64(3, 'UTC'),
    Metrics LowCardinality(String) DEFAULT 'None',
    MetricsState LowCardinality(String) DEFAULT 'Unknown',
    ActiveState LowCardinality(String) DEFAULT 'Unknown',
    AngleTilt UInt8,
    BatteryState LowCardinality(String) DEFAULT 'Unknown',
    BatteryVoltageMv UInt16,
    BatterySoc UInt8,
    BatterySoh UInt8,
    BatteryTemp Float64,
    BatteryCapacity UInt32,
    BatteryAvgCurr Int32,
    BluetoothName String,
    Condition LowCardinality(String) DEFAULT 'Unknown',
    DangerZoneGeofenceId Int32,
    DangerZoneGeofenceName String,
    DangerZoneAction LowCardinality(String) DEFAULT 'Unknown',
    DistanceValues Array(UInt16),
    DistanceMinValue UInt16,
    FallDuration UInt16,
    LocationRadar Int64,
    LocationLon Float64,
    LocationLat Float64,
    LocationSpeed UInt32,
    LocationCourse UInt16,
    LocationSource LowCardinality(String) DEFAULT 'Unknown',
    LocationZ Int16,
    LocationRssi Int16,
    PointStatus LowCardinality(String) DEFAULT 'Undefined',
    LocationGeofences Array(Int32),
    MotionState LowCardinality(String) DEFAULT 'Unknown',
    MotionValue Int32,
    OnState LowCardinality(String) DEFAULT 'Unknown',
    OnlineState LowCardinality(String) DEFAULT 'Unknown',
    OnlineCount Int32,
    OutOfRangeValue Float64,
    OutOfRangeMinValue Float64,
    OutOfRangeMaxValue Float64,
    PermissibleValueId Int32,
    PermissibleValueName String,
    PermissibleValueSource LowCardinality(String) DEFAULT 'Unknown',
    PressureValue Float64,
    PressureTemperature Float64,
    PrevEventTime DateTime64(3, 'UTC'),
    PrevReceivedTime DateTime64(3, 'UTC'),
    SatInfoFixMode LowCardinality(String) DEFAULT 'Unknown',
    SatInfoSatsInView UInt8,
    SatInfoSatsUsed UInt8,
    SatInfoNum UInt8,
    SatInfoSignal Int32,
    SatInfoAzimuth UInt16,
    SatInfoElevation UInt16,
    SensorIntType Int32,
    SensorIntState Int32,
    SystemSoftwareVersion UInt32,
    SystemHardwareVersion UInt32,
    SystemSettingsVersion UInt32,
    SystemResetCause LowCardinality(String) DEFAULT 'Unknown',
    ShockDuration UInt16,
    ShockMaxAxel UInt16,
    ShockThresholdNum UInt8,
    ShockThresholdDuration UInt16,
    ShockThresholdLevel UInt16,
    TemperatureValue Float64,
    UnknownInterval Int32,
    IsIncident Bool,
    HasRestart Bool,
    AccelerometerX Int8,
    AccelerometerY Int8,
    AccelerometerZ Int8,
    Sign Int8 DEFAULT 1,
    Version UInt64,
    InsertAt DateTime64(3, 'UTC')
)
ENGINE = VersionedCollapsingMergeTree(Sign, Version)
ORDER BY (Serial, Metrics, EventTime);

CREATE TABLE IF NOT EXISTS inventory.Raw
(
    Serial Int64,
    EventTime DateTime64(3, 'UTC'),
    ReceivedTime DateTime64(3, 'UTC'),
    Metrics LowCardinality(String) DEFAULT 'None',
    MetricsState LowCardinality(String) DEFAULT 'Unknown',
    AccelerometerX Int8,
    AccelerometerY Int8,
    AccelerometerZ Int8,
    AngleTilt UInt8,
    BatteryState LowCardinality(String) DEFAULT 'Unknown',
    BatteryVoltageMv UInt16,
    BatterySoc UInt8,
    BatterySoh UInt8,
    BatteryTemp Float64,
    BatteryCapacity UInt32,
    BatteryAvgCurr Int32,
    BluetoothName String,
    DangerZoneGeofenceId Int32,
    DangerZoneGeofenceName String,
    DangerZoneAction LowCardinality(String) DEFAULT 'Unknown',
    DistanceValues Array(UInt16),
    DistanceMinValue UInt16,
    FallDuration UInt16,
    LocationSource LowCardinality(String) DEFAULT 'Unknown',
    LocationLat Float64,
    LocationLon Float64,
    LocationSpeed UInt32,
    LocationCourse UInt16,
    LocationZ Int16,
    LocationRssi Int16,
    LocationRadar Int64,
    MotionState LowCardinality(String) DEFAULT 'Unknown',
    OnlineState LowCardinality(String) DEFAULT 'Unknown',
    OnlineCount Int32,
    OutOfRangeValue Float64,
    OutOfRangeMinValue Float64,
    OutOfRangeMaxValue Float64,
    PermissibleValueId Int32,
    PermissibleValueName String,
    PermissibleValueSource LowCardinality(String) DEFAULT 'Unknown',
    PressureValue Float64,
    PressureTemperature Float64,
    SatInfoFixMode LowCardinality(String) DEFAULT 'Unknown',
    SatInfoSatsInView UInt8,
    SatInfoSatsUsed UInt8,
    SatInfoNum UInt8,
    SatInfoSignal Int32,
    SatInfoAzimuth UInt16,
    SatInfoElevation UInt16,
    SensorIntType Int32,
    SensorIntState Int32,
    ShockDuration UInt16,
    ShockMaxAxel UInt16,
    ShockThresholdNum UInt8,
    ShockThresholdDuration UInt16,
    ShockThresholdLevel UInt16,
    SystemSoftwareVersion UInt32,
    SystemHardwareVersion UInt32,
    SystemSettingsVersion UInt32,
    SystemResetCause LowCardinality(String) DEFAULT 'Unknown',
    TemperatureValue Float64,
    LocationGeofences Array(Int32),
    IsIncident Bool,
    HasRestart Bool,
    MotionValue Int32,
    PrevEventTime DateTime64(3, 'UTC'),
    PrevReceivedTime DateTime64(3, 'UTC'),
    UnknownInterval Int32,
    ActiveState LowCardinality(String) DEFAULT 'Unknown',
    Condition LowCardinality(String) DEFAULT 'Unknown',
    PointStatus LowCardinality(String) DEFAULT 'Undefined',
    OnState LowCardinality(String) DEFAULT 'Unknown'
)
ENGINE = MergeTree
ORDER BY (Serial, Metrics, EventTime);

CREATE TABLE IF NOT EXISTS inventory.Comment
(
    Metrics LowCardinality(String) DEFAULT 'None',
    Text String,
    Serial Int64,
    EventTime DateTime64(3, 'UTC'),
    ReceivedTime DateTime64(3, 'UTC')
)
ENGINE = MergeTree
ORDER BY (Serial, EventTime);

CREATE TABLE IF NOT EXISTS inventory.Version
(
    SoftwareVersion UInt32,
    HardwareVersion UInt32,
    SettingsVersion UInt32,
    Serial Int64,
    EventTime DateTime64(3, 'UTC'),
    ReceivedTime DateTime64(3, 'UTC'),
    Metrics LowCardinality(String) DEFAULT 'None'
)
ENGINE = MergeTree
ORDER BY (Serial, EventTime);

CREATE TABLE IF NOT EXISTS inventory.Timezone
(
    ReferencePointLat Float64,
    ReferencePointLon Float64,
    OffsetMinutes Int32,
    OlsonName String,
    Serial Int64,
    EventTime DateTime64(3, 'UTC'),
    ReceivedTime DateTime64(3, 'UTC'),
    Metrics LowCardinality(String) DEFAULT 'None'
)
ENGINE = MergeTree
ORDER BY (Serial, EventTime);

CREATE TABLE IF NOT EXISTS inventory.BleItem
(
    TimeOffset Int16,
    Rssi Int16,
    Address Int64,
    Data Array(UInt8),
    Radar Int64,
    Serial Int64,
    EventTime DateTime64(3, 'UTC'),
    ReceivedTime DateTime64(3, 'UTC'),
    Metrics LowCardinality(String) DEFAULT 'None'
)
ENGINE = MergeTree
ORDER BY (Serial, EventTime);

CREATE TABLE IF NOT EXISTS inventory.BluetoothScanData
(
    Address Int64,
    Rssi Int16,
    Serial Int64,
    EventTime DateTime64(3, 'UTC'),
    ReceivedTime DateTime64(3, 'UTC'),
    Metrics LowCardinality(String) DEFAULT 'None'
)
ENGINE = MergeTree
ORDER BY (Serial, EventTime);

CREATE TABLE IF NOT EXISTS inventory.DlrpItem
(
    Radar Int64,
    Marker Int64,
    Rssis Int32,
    Rssi Int32,
    Size UInt32,
    Data Array(UInt8),
    TypePacket UInt8,
    Sync UInt8,
    DeviceId UInt16,
    MarkerId UInt16,
    Motion UInt8,
    Shock UInt8,
    Fall UInt8,
    Sos UInt8,
    Battery UInt8,
    Temperature UInt8,
    VersionMajor UInt8,
    VersionMinor UInt8,
    Ts UInt32,
    Tmst UInt32,
    Ftime UInt32,
    Chan UInt32,
    Rfch UInt32,
    Freq Float32,
    Mid Int32,
    Stat Int32,
    Modu String,
    Datr String,
    Codr String,
    Lsnr Float32,
    Foff Int32,
    Serial Int64,
    EventTime DateTime64(3, 'UTC'),
    ReceivedTime DateTime64(3, 'UTC'),
    Metrics LowCardinality(String) DEFAULT 'None'
)
ENGINE = MergeTree
ORDER BY (Serial, EventTime);

CREATE TABLE IF NOT EXISTS inventory.Invalid
(
    Metrics LowCardinality(String) DEFAULT 'None',
    RealEventTime DateTime64(3, 'UTC'),
    InvalidationType LowCardinality(String) DEFAULT 'Unknown',
    Data String,
    Serial Int64,
    EventTime DateTime64(3, 'UTC'),
    ReceivedTime DateTime64(3, 'UTC')
)
ENGINE = MergeTree
ORDER BY (Serial, EventTime);

CREATE TABLE IF NOT EXISTS inventory.MassRecalc
(
    Serial Int64,
    `From` DateTime64(3, 'UTC'),
    `To` DateTime64(3, 'UTC'),
    ReceivedTime DateTime64(3, 'UTC')
)
ENGINE = MergeTree
ORDER BY (Serial, `From`, `To`);

CREATE TABLE IF NOT EXISTS inventory.MassRecalcProcessed
(
    ProcessedTime DateTime64(3, 'UTC'),
    Serial Int64,
    `From` DateTime64(3, 'UTC'),
    `To` DateTime64(3, 'UTC'),
    ReceivedTime DateTime64(3, 'UTC')
)
ENGINE = MergeTree
ORDER BY (Serial, `From`, `To`);

CREATE TABLE IF NOT EXISTS inventory.NotInTimeV2
(
    Metrics LowCardinality(String) DEFAULT 'None',
    Serial Int64,
    EventTime DateTime64(3, 'UTC'),
    ReceivedTime DateTime64(3, 'UTC')
)
ENGINE = MergeTree
ORDER BY (Serial, EventTime);

CREATE TABLE IF NOT EXISTS inventory.NotInTimeProcessedV2
(
    Metrics LowCardinality(String) DEFAULT 'None',
    ProcessedTime DateTime64(3, 'UTC'),
    Serial Int64,
    EventTime DateTime64(3, 'UTC'),
    ReceivedTime DateTime64(3, 'UTC')
)
ENGINE = MergeTree
ORDER BY (Serial, EventTime);

CREATE TABLE IF NOT EXISTS inventory.StateAgg_v2
(
    EventTime DateTime64(3, 'UTC'),
    Serial Int64,
    Cnt Int32,
    ProcessedTime DateTime64(3, 'UTC')
)
ENGINE = MergeTree
ORDER BY (ProcessedTime, EventTime);

CREATE TABLE IF NOT EXISTS report.Activity_v2
(
    Serial Int64,
    `From` DateTime64(3, 'UTC'),
    `To` DateTime64(3, 'UTC'),
    GeofenceId Int32,
    OnDuration Int32,
    MotionDuration Int32,
    ActiveDuration Int32,
    LocationDuration Int32,
    Shock1Count Int32,
    Shock2Count Int32,
    Shock3Count Int32,
    Shock4Count Int32,
    Shock5Count Int32,
    FallCount Int32,
    SosCount Int32,
    EnterCount Int32,
    ExitCount Int32,
    Sign Int8 DEFAULT 1,
    Version UInt64,
    InsertAt DateTime64(3, 'UTC')
)
ENGINE = VersionedCollapsingMergeTree(Sign, Version)
ORDER BY (Serial, GeofenceId, `From`);

CREATE TABLE IF NOT EXISTS report.ActivityProcessed
(
    ProcessedTime Nullable(DateTime64(3, 'UTC')),
    ReceivedTime DateTime64(3, 'UTC'),
    `From` DateTime64(3, 'UTC'),
    `To` DateTime64(3, 'UTC'),
    GeofenceId Int32,
    Serials Int32,
    EventTime DateTime64(3, 'UTC')
)
ENGINE = MergeTree
ORDER BY EventTime;

CREATE TABLE IF NOT EXISTS broker.Company
(
    Id Int32,
    Name String,
    RoleId Int32,
    TrCreated DateTime64(3, 'UTC'),
    TrUpdated DateTime64(3, 'UTC'),
    TrCreatorId Int32,
    TrEditorId Int32
)
ENGINE = MergeTree
ORDER BY (Id);

CREATE TABLE IF NOT EXISTS broker.Geofence
(
    Id Int32,
    Name String,
    CompanyId Int32,
    Category LowCardinality(String),
    NeedDetectEntry Bool,
    NeedDetectExit Bool,
    Floors String DEFAULT '[]',
    Polygons String DEFAULT '[]'
)
ENGINE = MergeTree
ORDER BY (Id);

CREATE TABLE IF NOT EXISTS broker.Helmet
(
    Id Int32,
    Serial Int64,
    Name String,
    Sim Int64,
    TypeId LowCardinality(String),
    MacAddress Int64,
    StateHandler LowCardinality(String),
    TrDeleted DateTime64(3, 'UTC')
)
ENGINE = MergeTree
ORDER BY (Id);

CREATE TABLE IF NOT EXISTS broker.PpeType
(
    Id Int32,
    CompanyId Int32,
    Type Int32,
    Name String,
    TrCreated DateTime64(3, 'UTC'),
    TrCreatorId Int32,
    TrUpdated DateTime64(3, 'UTC'),
    TrEditorId Int32,
    TrDeleted DateTime64(3, 'UTC'),
    TrDeleterId Int32
)
ENGINE = MergeTree
ORDER BY (Id);

CREATE VIEW IF NOT EXISTS inventory.State AS SELECT * FROM inventory.State_v2 FINAL;

CREATE VIEW IF NOT EXISTS report.Activity AS SELECT * FROM report.Activity_v2 FINAL;
