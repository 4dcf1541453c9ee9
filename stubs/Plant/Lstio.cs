using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace BelneLia.AO.DUtils
{
    public static class Lstio
    {
        public static object monitorSyncObject;
        public static void apo_lstio(int iAct, int iListID, int iTID, GetAValueDelegate fnGetAValue, ref int iStatus)
        {
            throw new NotImplementedException();
        }
        public static void apo_lstwfl(int iTID, int iFlag)
        {
            throw new NotImplementedException();
        }
        public static void apo_lstwflcl()
        {
            throw new NotImplementedException();
        }
        public static void apo_ignwrfails(int iFlag)
        {
            throw new NotImplementedException();
        }
    }

    public delegate void GetAValueDelegate(int iAct, int iListID, int iTID, ref int iStatus);
}
