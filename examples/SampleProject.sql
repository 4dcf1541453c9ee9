-- Sample project: the rows of a small configuration DB (tables in src/ConfigDBSchema.sql).
-- Its CIM-IO tags live on device DCS1 (Plant/DCS1.txt); the process tags' historian is HIST1
-- (Plant/HIST1.txt).

-- CIM-IO enabled, one collection and one calculation a minute, watched model 1.
INSERT INTO Setup (MaxLogFileSize, SSColFreq, SSCalcFreq, SSOffset, SSResFreq, SSMaxBADVALues, SSMaxBadTags,
    SSCycleTol, SSDevStatFlag, SSFlatLineCount, CVTBSaveFreq, EOModel, MessageLevel, DisableCimio, ConnectListSize,
    CimioSmartDesc, CimioSmartUnits, CimioAGDesc, CimioAGUnits, DebugPrintLevel, TreatSuspectedAsGood, TaskCheckInterval)
VALUES (1000000, 1, 1, 0, 5, 2, 0, 0.5, 0, 5, 5, 1, 1, 0, 100, NULL, NULL, NULL, NULL, 0, 0, 30);

INSERT INTO Sections (SectionID, SectionName, Excluded) VALUES (1, 'Reactor', 0);
INSERT INTO Sections (SectionID, SectionName, Excluded) VALUES (2, 'Column', 1);

INSERT INTO Models (MID, ModelName, RunModelInRTOMode, ApRunType, InitTimeOut) VALUES (1, 'REACTOR_MODEL', 1, 0, 60);

-- Process tags: three numeric tags with steady-state detection and averaging, one string tag,
-- one formula tag.
INSERT INTO Tags (TID, TagName, Description, SectionID, TagType, ValueDataType, CIMIODevice, CIMIOSource, TreatedAsDCSTag,
    DataSource, ReadyToBackup, TrendOn, SSTimeSpan, SSMethod, SSType, SSTol, SSTrendTol, MinTol, HeavyFilter, LightFilter,
    SSOutTID, AveragePeriod, ShouldHaveAverage, AvgOutTID, LowLimit, UpperLimit, LLimitClampFlag, ULimitClampFlag)
VALUES (101, 'FI101', 'Feed flow', 1, 1, 2, 'DCS1', 'FI101', 1, 'HIST1', 1, 1, 10, 0, 0, 2.0, 3.0, 0, 0.1, 0.5, 201, 5, 1, 301, 0, 500, 0, 0);
INSERT INTO Tags (TID, TagName, Description, SectionID, TagType, ValueDataType, CIMIODevice, CIMIOSource, TreatedAsDCSTag,
    DataSource, ReadyToBackup, TrendOn, SSTimeSpan, SSMethod, SSType, SSTol, SSTrendTol, MinTol, HeavyFilter, LightFilter,
    SSOutTID, AveragePeriod, ShouldHaveAverage, AvgOutTID, LowLimit, UpperLimit, LLimitClampFlag, ULimitClampFlag)
VALUES (102, 'TI102', 'Reactor temperature', 1, 1, 2, 'DCS1', 'TI102', 1, 'HIST1', 1, 1, 10, 1, 1, 1.0, 0, 0.5, 0.1, 0.5, 202, 5, 1, 302, 0, 1000, 0, 0);
INSERT INTO Tags (TID, TagName, Description, SectionID, TagType, ValueDataType, CIMIODevice, CIMIOSource, TreatedAsDCSTag,
    DataSource, ReadyToBackup, TrendOn, SSTimeSpan, SSMethod, SSType, SSTol, SSTrendTol, MinTol, HeavyFilter, LightFilter,
    SSOutTID, AveragePeriod, ShouldHaveAverage, AvgOutTID, LowLimit, UpperLimit, LLimitClampFlag, ULimitClampFlag)
VALUES (103, 'PI103', 'Column pressure', 2, 1, 2, 'DCS1', 'PI103', 1, 'HIST1', 1, 1, 10, 0, 0, 0.5, 0.5, 0, 0.1, 0.5, 203, 5, 1, 303, 0, 10, 1, 1);
INSERT INTO Tags (TID, TagName, Description, SectionID, TagType, ValueDataType, CIMIODevice, CIMIOSource, TreatedAsDCSTag, TrendOn)
VALUES (104, 'AI104', 'Product grade', 1, 1, 4, 'DCS1', 'AI104', 1, 1);
INSERT INTO Tags (TID, TagName, Description, SectionID, TagType, TrendOn, Formula)
VALUES (105, 'FX105', 'Feed flow doubled plus one', 1, 4, 1, '[FI101] * 2 + 1');

-- Steady-state (SSDev or SsdIndicator) and average output tags, written back by the data server.
INSERT INTO Tags (TID, TagName, Description, SectionID, TagType, CIMIODevice, CIMIOSource, DataSource, ReadyToBackup) VALUES (201, 'FI101_SS', 'FI101 steady-state deviation', 1, 2, 'DCS1', 'FI101_SS', 'HIST1', 1);
INSERT INTO Tags (TID, TagName, Description, SectionID, TagType, CIMIODevice, CIMIOSource, DataSource, ReadyToBackup) VALUES (202, 'TI102_SS', 'TI102 steady-state deviation', 1, 2, 'DCS1', 'TI102_SS', 'HIST1', 1);
INSERT INTO Tags (TID, TagName, Description, SectionID, TagType, CIMIODevice, CIMIOSource, DataSource, ReadyToBackup) VALUES (203, 'PI103_SS', 'PI103 steady-state deviation', 2, 2, 'DCS1', 'PI103_SS', 'HIST1', 1);
INSERT INTO Tags (TID, TagName, Description, SectionID, TagType, CIMIODevice, CIMIOSource, DataSource, ReadyToBackup) VALUES (301, 'FI101_AV', 'FI101 average', 1, 2, 'DCS1', 'FI101_AV', 'HIST1', 1);
INSERT INTO Tags (TID, TagName, Description, SectionID, TagType, CIMIODevice, CIMIOSource, DataSource, ReadyToBackup) VALUES (302, 'TI102_AV', 'TI102 average', 1, 2, 'DCS1', 'TI102_AV', 'HIST1', 1);
INSERT INTO Tags (TID, TagName, Description, SectionID, TagType, CIMIODevice, CIMIOSource, DataSource, ReadyToBackup) VALUES (303, 'PI103_AV', 'PI103 average', 2, 2, 'DCS1', 'PI103_AV', 'HIST1', 1);

-- Plant-wide signal tags.
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (401, 'APO_INITSS', 3, 'DCS1', 'APO_INITSS', 'HIST1');
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (402, 'APO_SSPRINT', 3, 'DCS1', 'APO_SSPRINT', 'HIST1');
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (403, 'APO_FORCESS', 3, 'DCS1', 'APO_FORCESS', 'HIST1');
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (404, 'APO_RESOLVESS', 3, 'DCS1', 'APO_RESOLVESS', 'HIST1');
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (405, 'APO_WRITESUP', 3, 'DCS1', 'APO_WRITESUP', 'HIST1');
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (406, 'APO_READSUP', 3, 'DCS1', 'APO_READSUP', 'HIST1');
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (407, 'APO_WAKEUP', 3, 'DCS1', 'APO_WAKEUP', 'HIST1');
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (408, 'APO_SSDETECT', 3, 'DCS1', 'APO_SSDETECT', 'HIST1');
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (409, 'APO_RMPSSDETECT', 3, 'DCS1', 'APO_RMPSSDETECT', 'HIST1');
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (410, 'APO_RUNMODE', 3, 'DCS1', 'APO_RUNMODE', 'HIST1');
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (411, 'APO_PCNTSS24', 3, 'DCS1', 'APO_PCNTSS24', 'HIST1');
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (412, 'APO_PCNTSSCURMON', 3, 'DCS1', 'APO_PCNTSSCURMON', 'HIST1');
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (413, 'APO_PCNTSSLASTMON', 3, 'DCS1', 'APO_PCNTSSLASTMON', 'HIST1');
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (414, 'APO_STATUS', 3, 'DCS1', 'APO_STATUS', 'HIST1');

INSERT INTO SigTIDs (SigName, TID) VALUES ('SigInitSS', 401);
INSERT INTO SigTIDs (SigName, TID) VALUES ('SigSSPrint', 402);
INSERT INTO SigTIDs (SigName, TID) VALUES ('SigForceSS', 403);
INSERT INTO SigTIDs (SigName, TID) VALUES ('SigResolveSS', 404);
INSERT INTO SigTIDs (SigName, TID) VALUES ('SigWriteSup', 405);
INSERT INTO SigTIDs (SigName, TID) VALUES ('SigReadSup', 406);
INSERT INTO SigTIDs (SigName, TID) VALUES ('SigApoWakeUp', 407);
INSERT INTO SigTIDs (SigName, TID) VALUES ('SigSSDetect', 408);
INSERT INTO SigTIDs (SigName, TID) VALUES ('SigRmpSSDetect', 409);
INSERT INTO SigTIDs (SigName, TID) VALUES ('SigRunMode', 410);
INSERT INTO SigTIDs (SigName, TID) VALUES ('SigPcntSSLast24', 411);
INSERT INTO SigTIDs (SigName, TID) VALUES ('SigPcntSSCurMon', 412);
INSERT INTO SigTIDs (SigName, TID) VALUES ('SigPcntSSLastMon', 413);
INSERT INTO SigTIDs (SigName, TID) VALUES ('SigApoStatus', 414);

-- Model-wise signal tags of REACTOR_MODEL.
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (501, 'RM_OPTSTAT', 3, 'DCS1', 'RM_OPTSTAT', 'HIST1');
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (502, 'RM_FULLSTAT', 3, 'DCS1', 'RM_FULLSTAT', 'HIST1');
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (503, 'RM_RMPSTAT', 3, 'DCS1', 'RM_RMPSTAT', 'HIST1');
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (504, 'RM_RMPONOFF', 3, 'DCS1', 'RM_RMPONOFF', 'HIST1');
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (505, 'RM_OPTDATE', 3, 'DCS1', 'RM_OPTDATE', 'HIST1');
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (506, 'RM_OPTTIME', 3, 'DCS1', 'RM_OPTTIME', 'HIST1');
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (507, 'RM_FULLDATE', 3, 'DCS1', 'RM_FULLDATE', 'HIST1');
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (508, 'RM_FULLTIME', 3, 'DCS1', 'RM_FULLTIME', 'HIST1');
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (509, 'RM_RMPDATE', 3, 'DCS1', 'RM_RMPDATE', 'HIST1');
INSERT INTO Tags (TID, TagName, TagType, CIMIODevice, CIMIOSource, DataSource) VALUES (510, 'RM_RMPTIME', 3, 'DCS1', 'RM_RMPTIME', 'HIST1');

INSERT INTO SigTIDMIDs (MID, SigName, TID) VALUES (1, 'SigOptStat', 501);
INSERT INTO SigTIDMIDs (MID, SigName, TID) VALUES (1, 'SigFullStat', 502);
INSERT INTO SigTIDMIDs (MID, SigName, TID) VALUES (1, 'SigRmpStat', 503);
INSERT INTO SigTIDMIDs (MID, SigName, TID) VALUES (1, 'SigRmpOnOff', 504);
INSERT INTO SigTIDMIDs (MID, SigName, TID) VALUES (1, 'SigOptDate', 505);
INSERT INTO SigTIDMIDs (MID, SigName, TID) VALUES (1, 'SigOptTime', 506);
INSERT INTO SigTIDMIDs (MID, SigName, TID) VALUES (1, 'SigFullDate', 507);
INSERT INTO SigTIDMIDs (MID, SigName, TID) VALUES (1, 'SigFullTime', 508);
INSERT INTO SigTIDMIDs (MID, SigName, TID) VALUES (1, 'SigRmpDate', 509);
INSERT INTO SigTIDMIDs (MID, SigName, TID) VALUES (1, 'SigRmpTime', 510);

-- Variables and the tags they are linked to (the optimizer's results, not read from the plant).
INSERT INTO Tags (TID, TagName, Description, SectionID, TagType, CIMIODevice, CIMIOSource) VALUES (601, 'FEED_TARGET', 'Feed rate target', 1, 1, 'DCS1', 'FEED_TARGET');
INSERT INTO Tags (TID, TagName, Description, SectionID, TagType, CIMIODevice, CIMIOSource) VALUES (602, 'FEED_RTO', 'Feed rate optimum', 1, 1, 'DCS1', 'FEED_RTO');
INSERT INTO Tags (TID, TagName, Description, SectionID, TagType, CIMIODevice, CIMIOSource) VALUES (603, 'TEMP_TARGET', 'Reactor temperature target', 1, 1, 'DCS1', 'TEMP_TARGET');
INSERT INTO Vars (VID, VarName, TargetTag, RTOResultsValue) VALUES (1, 'FEED_RATE', 601, 602);
INSERT INTO Vars (VID, VarName, TargetTag) VALUES (2, 'REACTOR_TEMP', 603);
