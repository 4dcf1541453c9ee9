using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace AOLUtils
{
    public partial class TagCVTB
    {
        public bool IsTrended()
        {
            throw new NotImplementedException();
        }
        public short CanBeTrended()
        {
            throw new NotImplementedException();
        }
        public float GetTrendVal(int iTrendID)
        {
            throw new NotImplementedException();
        }
        public string CheckForFrozenValues(int iTrendID)
        {
            throw new NotImplementedException();
        }
        public string SetHistoricalTrendValueAndQuality(int iTrendID, float fValue, short iQual)
        {
            throw new NotImplementedException();
        }
        public void InitSSD()
        {
            throw new NotImplementedException();
        }
        public void InitAvg()
        {
            throw new NotImplementedException();
        }
        public void SetTrendQual(int iTrendID)
        {
            throw new NotImplementedException();
        }
        public void CalcSSDev()
        {
            throw new NotImplementedException();
        }
        public void CalcAvg()
        {
            throw new NotImplementedException();
        }
    }
}
