-- Configuration database (AOLConfig.mdf): the tables the data server loads.
-- The configuration tools make and fill it; the data server reads its runtime copy (SSDRTConfig.mdf).
-- SQL Server types; rows are read with direct casts, so the types matter:
-- int -> Int32, smallint -> Int16, real -> Single, float -> Double, bit -> Boolean.

CREATE TABLE Setup (
    MaxLogFileSize int NOT NULL,
    SSColFreq real NOT NULL,               -- minutes between collections
    SSCalcFreq real NOT NULL,              -- minutes between steady-state calculations
    SSOffset smallint NOT NULL,            -- seconds offset of the cycle
    SSResFreq real NOT NULL,               -- minutes between configuration re-reads
    SSMaxBADVALues smallint NOT NULL,
    SSMaxBadTags smallint NOT NULL,
    SSCycleTol real NOT NULL,
    SSDevStatFlag smallint NOT NULL,
    SSFlatLineCount smallint NOT NULL,
    CVTBSaveFreq smallint NOT NULL,        -- minutes between saves of the tag values
    EOModel int NOT NULL,                  -- MID of the watched model, 0 = none
    MessageLevel smallint NOT NULL,
    DisableCimio smallint NOT NULL,
    ConnectListSize smallint NOT NULL,
    CimioSmartDesc nvarchar(255) NULL,
    CimioSmartUnits nvarchar(255) NULL,
    CimioAGDesc nvarchar(255) NULL,
    CimioAGUnits nvarchar(255) NULL,
    DebugPrintLevel smallint NOT NULL,
    TreatSuspectedAsGood bit NOT NULL,
    TaskCheckInterval int NOT NULL
);

CREATE TABLE Sections (
    SectionID int NOT NULL PRIMARY KEY,
    SectionName nvarchar(255) NOT NULL,
    Excluded bit NOT NULL DEFAULT 0
);

CREATE TABLE Models (
    MID int NOT NULL PRIMARY KEY,
    ModelName nvarchar(255) NOT NULL,
    RunModelInRTOMode bit NOT NULL DEFAULT 0,
    ApRunType smallint NOT NULL DEFAULT 0,
    InitTimeOut real NOT NULL DEFAULT 0
);

-- Model-wise signals: the tag of each signal of a model.
CREATE TABLE SigTIDMIDs (
    MID int NOT NULL,
    SigName nvarchar(255) NOT NULL,
    TID int NOT NULL
);

-- Plant-wide signals: the tag of each signal (TID 0 = none).
CREATE TABLE SigTIDs (
    SigName nvarchar(255) NOT NULL PRIMARY KEY,
    TID int NOT NULL
);

-- One row per tag. Every SSOutTID, AvgOutTID and signal TID names a tag of this table (0 = none).
CREATE TABLE Tags (
    TID int NOT NULL PRIMARY KEY,
    TagName nvarchar(255) NOT NULL,
    Description nvarchar(255) NOT NULL DEFAULT '',
    SectionID int NOT NULL DEFAULT 0,
    TagType smallint NOT NULL DEFAULT 1,          -- 1 process, 2 result output, 3 signal, 4 formula
    ValueDataType smallint NOT NULL DEFAULT 2,    -- 2 numeric, 4 string
    CIMIODevice nvarchar(255) NOT NULL DEFAULT '',  -- '' = not read or written through CIM-IO
    CIMIOSource nvarchar(255) NOT NULL DEFAULT '',
    CIMIOUnit nvarchar(255) NOT NULL DEFAULT '',
    CIMIOFormat nvarchar(255) NOT NULL DEFAULT '',
    TreatedAsDCSTag bit NOT NULL DEFAULT 0,
    DataSource nvarchar(255) NOT NULL DEFAULT '',   -- historian (process data) source
    UseDSForOnline bit NOT NULL DEFAULT 0,
    ReadyToBackup bit NOT NULL DEFAULT 0,
    TrendOn bit NOT NULL DEFAULT 0,
    SSTimeSpan int NOT NULL DEFAULT 0,            -- minutes; 0 = no steady-state detection
    SSMethod smallint NOT NULL DEFAULT 0,         -- 0 heuristic, 1 statistical
    SSType smallint NOT NULL DEFAULT 0,           -- 0 Both, 1 Optm, 2 Ramp, 3 None
    SSTol float NOT NULL DEFAULT 0,
    SSTrendTol float NOT NULL DEFAULT 0,
    MinTol float NOT NULL DEFAULT 0,
    HeavyFilter float NOT NULL DEFAULT 0,
    LightFilter float NOT NULL DEFAULT 0,
    BadFlagFrozenVal smallint NOT NULL DEFAULT 0,
    SSOutTID int NOT NULL DEFAULT 0,
    AveragePeriod smallint NOT NULL DEFAULT 0,    -- minutes; 0 = no averaging
    ShouldHaveAverage bit NOT NULL DEFAULT 0,
    AvgOutTID int NOT NULL DEFAULT 0,
    LowLimit float NOT NULL DEFAULT 0,
    UpperLimit float NOT NULL DEFAULT 0,
    LLimitClampFlag smallint NOT NULL DEFAULT 0,
    ULimitClampFlag smallint NOT NULL DEFAULT 0,
    TestValueStatus smallint NOT NULL DEFAULT 0,
    TestValue float NOT NULL DEFAULT 0,
    TestValueChar nvarchar(255) NOT NULL DEFAULT '',
    Formula nvarchar(4000) NULL                   -- e.g. [FI101] * 2 + 1; NULL = not a formula tag
);

-- One row per variable; each link column holds a tag's TID (0 = none).
CREATE TABLE Vars (
    VID int NOT NULL PRIMARY KEY,
    VarName nvarchar(255) NOT NULL,
    TargetTag int NOT NULL DEFAULT 0,
    RTOResultsValue int NOT NULL DEFAULT 0,
    FCaseOutTag int NOT NULL DEFAULT 0,
    ShadowPrice int NOT NULL DEFAULT 0,
    ActiveConstraint int NOT NULL DEFAULT 0,
    RTOResultsMove int NOT NULL DEFAULT 0,
    ImplFlag int NOT NULL DEFAULT 0,
    ImplMove int NOT NULL DEFAULT 0,
    ImplTarget int NOT NULL DEFAULT 0,
    CtrlLastUpdateTime1 int NOT NULL DEFAULT 0,
    CtrlLastUpdateTime2 int NOT NULL DEFAULT 0,
    DMCPUpdateFlag int NOT NULL DEFAULT 0
);
