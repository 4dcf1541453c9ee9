/*
 * Keeps a per-tag ring of trend samples and computes the tag's steady-state deviation and moving
 * average from it. Each cycle or history load stores one value and quality at slot iTrendID
 * through SetTrendQual, SetHistoricalTrendValueAndQuality or CheckForFrozenValues, and runs of
 * equal values are marked frozen. CalcSSDev and CalcAvg then read the window ending at
 * AppContentBase.m_CurrentTrendID and copy its good values into the shared buffer m_arrSSPV. They
 * report through fields and shared AppContentBase totals, lists and section counts. InitSSD and
 * InitAvg reset the results and empty the ring unless a start backfill is pending.
 */
using System;
using System.Reflection;
using AOLLocalization.Properties;

namespace AOLUtils
{
    public partial class TagCVTB
    {
        /// <summary>
        /// Quality codes as listed in QualUtils: 1 is bad, 4 is frozen.
        /// </summary>
        private const short QualBad = 1;
        private const short QualFrozen = 4;
        /// <summary>
        /// With SSType 3 the deviation is computed but no failure is counted.
        /// </summary>
        private const short SSTypeNone = 3;

        // Trend ring: one slot per collection, m_NumDataPoints slots. A slot still holding the
        // initial quality was never filled.
        private float[] m_arrTrendVal;
        /// <summary>
        /// Quality per slot, parallel to m_arrTrendVal and allocated with it at the same length.
        /// </summary>
        private short[] m_arrTrendQual;
        // True while the last slot stored is a history backfill made before the first cycle
        // (m_CurrentTrendID = -1): the flush that ends a load keeps it, the first cycle continues it.
        private bool m_bStartBackfill;

        /// <summary>
        /// Allocates both arrays when they are missing or when m_NumDataPoints has changed. A
        /// resize discards every sample, because ClearTrendRing empties the new ring and resets the
        /// count and backfill flag.
        /// </summary>
        private void EnsureTrendRing()
        {
            if (m_arrTrendVal == null || m_arrTrendVal.Length != AppContentBase.m_NumDataPoints)
            {
                m_arrTrendVal = new float[AppContentBase.m_NumDataPoints];
                m_arrTrendQual = new short[AppContentBase.m_NumDataPoints];
                ClearTrendRing();
            }
        }
        /// <summary>
        /// Marks every slot as unfilled with value 0. The count and flag reset even when no ring
        /// exists yet.
        /// </summary>
        private void ClearTrendRing()
        {
            if (m_arrTrendQual != null)
            {
                for (int i = 0; i < m_arrTrendQual.Length; i++)
                {
                    m_arrTrendVal[i] = 0;
                    m_arrTrendQual[i] = (short)DataQuality.InitialValue;
                }
            }
            m_TrendValueCount = 0;
            m_bStartBackfill = false;
        }
        /// <summary>
        /// m_TrendValueCount grows by one per store and stops at the ring length; for example, 12
        /// stores into 10 slots leave it at 10.
        /// </summary>
        private void StoreTrendSlot(int iTrendID, float fValue, short iQual)
        {
            m_arrTrendVal[iTrendID] = fValue;
            m_arrTrendQual[iTrendID] = iQual;
            if (m_TrendValueCount < m_arrTrendVal.Length)
            {
                m_TrendValueCount++;
            }
            // Each store resets the flag, so it stays true only while stores happen before the
            // first cycle, when m_CurrentTrendID is still negative.
            m_bStartBackfill = AppContentBase.m_CurrentTrendID < 0;
        }
        // True when fValue at slot iTrendID would make m_SSFlatLineCount equal values in a row
        // with the filled slots before it.
        private bool IsFlatLine(int iTrendID, float fValue)
        {
            int iRun = 1;
            int iSlot = iTrendID;
            // A count of 0 or less turns flat-line detection off.
            if (AppContentBase.m_SSFlatLineCount <= 0)
            {
                return false;
            }
            // Walks backwards from iTrendID, wrapping from slot 0 to the last slot, and counts
            // filled slots of any quality. For example, with a count of 3, two slots of 5 before
            // iTrendID and fValue 5, iRun reaches 3 and the result is true. A count above the ring
            // length can never be reached.
            while (iRun < AppContentBase.m_SSFlatLineCount && iRun < m_arrTrendVal.Length)
            {
                iSlot = (iSlot == 0 ? m_arrTrendVal.Length : iSlot) - 1;
                if (m_arrTrendQual[iSlot] == (short)DataQuality.InitialValue || m_arrTrendVal[iSlot] != fValue)
                {
                    break;
                }
                iRun++;
            }
            return iRun >= AppContentBase.m_SSFlatLineCount;
        }
        /// <summary>
        /// Unfilled slots fail GoodQual, while frozen slots pass unless BadFlagFrozenVal is 1.
        /// </summary>
        private bool IsGoodSlot(int iSlot)
        {
            short iQual = m_arrTrendQual[iSlot];
            return QualUtils.GoodQual(iQual) == 1 || (iQual == QualFrozen && BadFlagFrozenVal != 1);
        }
        // Copies the good values of the last iWinLen slots, oldest first, into m_arrSSPV and returns
        // their number; iNBad gets the unfilled and not-good slots.
        private int GetGoodWindowValues(int iWinLen, out int iNBad)
        {
            int iNGood = 0;
            int iSlot;
            iNBad = 0;
            // The shared buffer only grows, so entries past the returned count may still hold
            // another tag's values.
            if (AppContentBase.m_arrSSPV == null || AppContentBase.m_arrSSPV.Length < iWinLen)
            {
                AppContentBase.m_arrSSPV = new double[iWinLen];
            }
            // The window starts iWinLen - 1 slots before the current one. For example, with 10
            // slots, current slot 2 and window 4, the start -1 wraps to 9 and the slots read are
            // 9, 0, 1 and 2.
            iSlot = AppContentBase.m_CurrentTrendID - iWinLen + 1;
            if (iSlot < 0)
            {
                iSlot += m_arrTrendVal.Length;
            }
            for (int i = 0; i < iWinLen; i++)
            {
                if (IsGoodSlot(iSlot))
                {
                    AppContentBase.m_arrSSPV[iNGood] = m_arrTrendVal[iSlot];
                    iNGood++;
                }
                else
                {
                    iNBad++;
                }
                iSlot++;
                if (iSlot >= m_arrTrendVal.Length)
                {
                    iSlot = 0;
                }
            }
            return iNGood;
        }

        /// <summary>
        /// True when the tag qualifies for trending and at least one slot has been stored since the
        /// last clear.
        /// </summary>
        public bool IsTrended()
        {
            return CanBeTrended() == 1 && m_TrendValueCount > 0;
        }
        /// <summary>
        /// String tags never trend; other tags trend when they need an average, a steady-state span
        /// or plain trending.
        /// </summary>
        public short CanBeTrended()
        {
            if (ValueDataType != (short)TagDataType.PDString && (ShouldHaveAverage || SSTimeSpan > 0 || TrendOn))
            {
                return 1;
            }
            return 0;
        }
        public float GetTrendVal(int iTrendID)
        {
            return m_arrTrendVal[iTrendID];
        }
        /// <summary>
        /// Fills slot iTrendID, which got no new sample, with the previous slot's value (the last
        /// slot when iTrendID is 0). The copy is marked frozen when that slot is filled and the
        /// repeat completes a flat line, and bad otherwise.
        /// </summary>
        public string CheckForFrozenValues(int iTrendID)
        {
            EnsureTrendRing();
            int iPrev = (iTrendID == 0 ? m_arrTrendVal.Length : iTrendID) - 1;
            float fPrev = m_arrTrendVal[iPrev];
            return SetHistoricalTrendValueAndQuality(iTrendID, fPrev, m_arrTrendQual[iPrev] != (short)DataQuality.InitialValue && IsFlatLine(iTrendID, fPrev) ? QualFrozen : QualBad);
        }
        /// <summary>
        /// Stores a history sample as given. An exception, such as iTrendID outside the ring, comes
        /// back as a message naming this routine.
        /// </summary>
        public string SetHistoricalTrendValueAndQuality(int iTrendID, float fValue, short iQual)
        {
            string sErr = "";
            try
            {
                EnsureTrendRing();
                StoreTrendSlot(iTrendID, fValue, iQual);
            }
            catch (Exception ex)
            {
                sErr = ex.Message + "\r\n" + ex.StackTrace;
            }
            if (sErr != "")
            {
                sErr += "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name;
            }
            return sErr;
        }
        /// <summary>
        /// Resets the steady-state results to zero and the quality to the initial-value code. The
        /// ring is kept only while a start backfill is pending, so loaded history carries into the
        /// first cycle.
        /// </summary>
        public void InitSSD()
        {
            SSDev = 0;
            SsdIndicator = 0;
            Trend = 0;
            NSSDBadTrendVals = 0;
            SSDQual = QualUtils.QualInt2C((short)DataQuality.InitialValue);
            if (!m_bStartBackfill)
            {
                ClearTrendRing();
            }
        }
        /// <summary>
        /// Follows the same reset rule as InitSSD; either call clears the one ring that both
        /// calculations read.
        /// </summary>
        public void InitAvg()
        {
            Average = 0;
            AvgQual = (short)DataQuality.InitialValue;
            NAvgBadTrendVals = 0;
            if (!m_bStartBackfill)
            {
                ClearTrendRing();
            }
        }
        /// <summary>
        /// Stores the current Value with ValQual, but a good value that completes a flat line is
        /// stored as frozen. For example, with m_SSFlatLineCount 3, the third equal value in a row
        /// is frozen.
        /// </summary>
        public void SetTrendQual(int iTrendID)
        {
            short iQual = ValQual;
            EnsureTrendRing();
            if (QualUtils.GoodQual(iQual) == 1 && IsFlatLine(iTrendID, Value))
            {
                iQual = QualFrozen;
            }
            StoreTrendSlot(iTrendID, Value, iQual);
        }
        /// <summary>
        /// Judges whether the tag is steady over the SSTimeSpan window, then records any failure in
        /// the shared tallies.
        /// </summary>
        public void CalcSSDev()
        {
            int iNBad;
            int iNGood;
            double dHeavy, dLight, dMean, dSum, dStd;
            bool bHDev = false, bTrend = false, bSDev = false;
            string sWhy = "";
            int iWinLen = AppContentBase.GetWinLen(SSTimeSpan);

            SSDev = 0;
            SsdIndicator = 0;
            Trend = 0;
            iNGood = GetGoodWindowValues(iWinLen, out iNBad);
            NSSDBadTrendVals = (short)Math.Min(iNBad, short.MaxValue);
            // Too many bad slots, or no good ones, fail the check with SSDev, SsdIndicator and
            // Trend left at 0. For example, with m_SSMaxBadValues 2, three bad slots fail.
            if (iNBad > AppContentBase.m_SSMaxBadValues || iNGood == 0)
            {
                sWhy = string.Format("{0}: {1} bad values in the last {2} samples (at most {3} allowed).",
                    Name, iNBad, iWinLen, AppContentBase.m_SSMaxBadValues);
            }
            else if (SSMethod == 0)
            {
                // The shared filter buffers are regrown when they are shorter than the good count.
                if (AppContentBase.m_arrHeavy == null || AppContentBase.m_arrHeavy.Length < iNGood)
                {
                    AppContentBase.m_arrHeavy = new float[iWinLen];
                }
                if (AppContentBase.m_arrLight == null || AppContentBase.m_arrLight.Length < iNGood)
                {
                    AppContentBase.m_arrLight = new float[iWinLen];
                }
                // With SSMethod 0, two exponential filters start at the oldest good value. For
                // example, with values 10 and 12, HeavyFilter 0.5 and LightFilter 0.1, heavy ends
                // at 11 and light at 10.2, giving SSDev 0.8 and Trend 1.
                dHeavy = AppContentBase.m_arrSSPV[0];
                dLight = dHeavy;
                for (int i = 0; i < iNGood; i++)
                {
                    dHeavy += HeavyFilter * (AppContentBase.m_arrSSPV[i] - dHeavy);
                    dLight += LightFilter * (AppContentBase.m_arrSSPV[i] - dLight);
                    AppContentBase.m_arrHeavy[i] = (float)dHeavy;
                    AppContentBase.m_arrLight[i] = (float)dLight;
                }
                SSDev = (float)Math.Abs(dLight - dHeavy);
                Trend = dHeavy - AppContentBase.m_arrSSPV[0];
                // The indicator is the deviation as a share of the tolerance, for example 0.8 /
                // 0.4 = 2. A tolerance of 0 or less gives 0.
                SsdIndicator = SSTolDouble > 0 ? (float)(SSDev / SSTolDouble) : 0;
                bHDev = SSDev > SSTolDouble;
                bTrend = Math.Abs(Trend) > SSTrendTol;
                if (bHDev || bTrend)
                {
                    sWhy = string.Format("{0}: heuristic deviation {1} (tolerance {2}), trend {3} (tolerance {4}).",
                        Name, SSDev, SSTolDouble, Trend, SSTrendTol);
                }
            }
            else if (SSMethod == 1)
            {
                // SSMethod 1 uses the sample standard deviation as a percent of the mean's size,
                // with that size floored at 1e-10. For example, values 9 and 11 give a mean of 10,
                // a standard deviation of 1.414 and 14.14%. Any other SSMethod computes nothing
                // and passes.
                dSum = 0;
                for (int i = 0; i < iNGood; i++)
                {
                    dSum += AppContentBase.m_arrSSPV[i];
                }
                dMean = dSum / iNGood;
                dSum = 0;
                for (int i = 0; i < iNGood; i++)
                {
                    dSum += (AppContentBase.m_arrSSPV[i] - dMean) * (AppContentBase.m_arrSSPV[i] - dMean);
                }
                dStd = Math.Sqrt(dSum / Math.Max(iNGood - 1, 1));
                SSDev = dStd == 0 ? 0 : (float)(100 * dStd / Math.Max(Math.Abs(dMean), 1e-10));
                SsdIndicator = SSTolDouble > 0 ? (float)(SSDev / SSTolDouble) : 0;
                // To fail, the deviation must exceed both the percent tolerance and the absolute
                // MinTol.
                bSDev = SSDev > SSTolDouble && dStd > MinTol;
                if (bSDev)
                {
                    sWhy = string.Format("{0}: statistical deviation {1}% exceeds its tolerance {2}% (standard deviation {3}, minimum {4}).",
                        Name, SSDev, SSTolDouble, dStd, MinTol);
                }
            }
            // Failing tags enter these TID lists, and every call updates the shared maxima,
            // whatever SSType or Excluded hold.
            if (bHDev)
            {
                AppContentBase.m_lstHNonSSTagTID.Add(TID.ToString());
            }
            if (bTrend)
            {
                AppContentBase.m_lstTNonSSTagTID.Add(TID.ToString());
            }
            if (bSDev)
            {
                AppContentBase.m_lstSNonSSTagTID.Add(TID.ToString());
            }
            AppContentBase.m_MaximumVariation = Math.Max(AppContentBase.m_MaximumVariation, SsdIndicator);
            AppContentBase.m_MaximumDeviation = Math.Max(AppContentBase.m_MaximumDeviation, SSDev);
            // Stored as a letter code: the bad code on failure, otherwise DataQuality.Good.
            SSDQual = QualUtils.QualInt2C(sWhy == "" ? (short)DataQuality.Good : QualBad);
            if (sWhy == "" || SSType == SSTypeNone)
            {
                return;
            }

            SectionSS xSection;
            // An unknown SectionID leaves xSection null, so only the global counts change.
            AppContentBase.m_dicSectionIDSection.TryGetValue(SectionID, out xSection);
            // SSType 0 counts a failure in both the Opt and Rpt tallies, 1 only in Opt and 2 only
            // in Rpt. An excluded tag still raises its section count, but not the global count,
            // explanations or NotOK flags.
            if (SSType == 0 || SSType == 1)
            {
                if (xSection != null)
                {
                    xSection.NBadOpt++;
                }
                if (!Excluded)
                {
                    AppContentBase.m_NBadOpt++;
                    AppContentBase.m_lstExplanationForSolutionSteadyState.Add(sWhy);
                    if (bHDev) AppContentBase.m_HO_Prt = Resources.NotOK;
                    if (bTrend) AppContentBase.m_RO_Prt = Resources.NotOK;
                    if (bSDev) AppContentBase.m_SO_Prt = Resources.NotOK;
                }
            }
            if (SSType == 0 || SSType == 2)
            {
                if (xSection != null)
                {
                    xSection.NBadRpt++;
                }
                if (!Excluded)
                {
                    AppContentBase.m_NBadRpt++;
                    AppContentBase.m_lstExplanationForRampSteadyState.Add(sWhy);
                    if (bHDev) AppContentBase.m_HR_Prt = Resources.NotOK;
                    if (bTrend) AppContentBase.m_RR_Prt = Resources.NotOK;
                    if (bSDev) AppContentBase.m_SR_Prt = Resources.NotOK;
                }
            }
        }
        /// <summary>
        /// Averages the good values of the AveragePeriod window under the same bad-slot limit as
        /// CalcSSDev; for example, good values 4, 6 and 8 give 6. On failure Average keeps its
        /// previous value and only AvgQual turns bad.
        /// </summary>
        public void CalcAvg()
        {
            int iNBad;
            double dSum = 0;
            int iNGood = GetGoodWindowValues(AppContentBase.GetWinLen(AveragePeriod), out iNBad);

            NAvgBadTrendVals = (short)Math.Min(iNBad, short.MaxValue);
            if (iNBad > AppContentBase.m_SSMaxBadValues || iNGood == 0)
            {
                AvgQual = QualBad;
                return;
            }
            for (int i = 0; i < iNGood; i++)
            {
                dSum += AppContentBase.m_arrSSPV[i];
            }
            Average = (float)(dSum / iNGood);
            AvgQual = (short)DataQuality.Good;
        }
    }
}
