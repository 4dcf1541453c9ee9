/*
 * Looks up a signal's default value in AOLSignal.m_dicSigNameUDef by its upper-cased name,
 * treating null as empty. An unknown name leaves the value at 0 and returns an error naming this
 * routine.
 */
using System;
using System.Reflection;

namespace AOLUtils
{
    public static class SignalUtils
    {
        public static string GetSigTagDefaultValue(string sSigName, out float fValue)
        {
            string sMsg = "";
            Tuple<string, float, string, bool> xDef;
            fValue = 0;
            if (AOLSignal.m_dicSigNameUDef.TryGetValue((sSigName ?? "").ToUpper(), out xDef))
            {
                fValue = xDef.Item2;
            }
            else
            {
                sMsg = "Unknown signal " + sSigName + "." + "\r\nRoutine=" + MethodBase.GetCurrentMethod().ReflectedType.Name + "." + MethodBase.GetCurrentMethod().Name;
            }
            return sMsg;
        }
    }
}
