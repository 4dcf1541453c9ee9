using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using BelneLia.AO.DUtils;

namespace AOLUtils
{
    public partial class AppContentBase
    {
        public static void GetAValueForDataServer(int iAct, int iListID, int iTID, ref int iStatus)
        {
            throw new NotImplementedException();
        }
    }
}
