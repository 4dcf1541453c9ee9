/*
 * Enumerations shared by the data server, several of whose members repeat another member's number,
 * so casts to short and comparisons treat them as the same value.
 */
namespace AOLUtils
{
    public enum TagTypeConst
    {
    }

    public enum TagValueQuality
    {
        tvqClamped = 3
    }

    public enum AOLAppTypeEnum
    {
        DataServeAppMgrNew
    }

    public enum AOLConstListEnum
    {
        ssType,
        ssMethod
    }

    public enum APlusRunType
    {
        InFC_Writeback_Off
    }

    public enum TagDataType
    {
        PDNumeric = 2,
        PDString = 4,
        /// <summary>
        /// String equals PDString, which is 4, so a tag whose ValueDataType is 4 counts as a string
        /// tag in list I/O and in clamping.
        /// </summary>
        String = PDString
    }

    public enum DataQuality
    {
        Good = 0,
        Uncertain = 5,
        InitialValue = 6
    }

    // The readiness check sets CIMIOValid; the I/O paths test InUse and UseCurrentValues.
    public enum PDBackupStatusEnum
    {
        noPDBackupActive,
        CIMIONone,
        CIMIONotNeeded,
        CIMIOValid,
        CIMIOInvalid,
        /// <summary>
        /// InUse and UseCurrentValues both equal CIMIOValid (3), so one status passes both tests,
        /// and a switch cannot list them as separate cases.
        /// </summary>
        InUse = CIMIOValid,
        UseCurrentValues = CIMIOValid
    }

    public enum CIMIODefinedValueForSTATUS
    {
        NONE = 0
    }

    public enum ConnectionType
    {
        External = 1,
        Internal = 2
    }

    public enum SignalCategory
    {
        /// <summary>
        /// Each category takes its connection type's number: DCS is 1 and AOL is 2.
        /// </summary>
        DCS = ConnectionType.External,
        AOL = ConnectionType.Internal
    }

    public enum SignalType
    {
        WriteBack = ConnectionType.Internal
    }

    public enum OperationType
    {
        Read = 1,
        Write = 2
    }

    public enum StatisticsUpdateFlagEnum
    {
        NormalUpdateOnly,
        ResetAndAccumulateStats,
        ConnectedUpdateWithSS,
        AccumulateAndFinalizeStats = ConnectedUpdateWithSS
    }
}
