using System;
using System.Collections.Generic;

namespace AOLUtils
{
    public class ModelRT
    {
        public string Name;
        public int MID;
        public Dictionary<string, AOLSignal> m_dicSigNameUAOLSignal;
        public bool RunModelInRTOMode;
        public APlusRunType APRunType;
        public bool IsAPlusModel { get; set; }
        public float InitTimeOut;

        // Every model has each model-wise signal, keyed by upper-case name, without a tag (TID 0)
        // until LoadSigTIDMIDs assigns one.
        public ModelRT()
        {
            m_dicSigNameUAOLSignal = new Dictionary<string, AOLSignal>();
            foreach (KeyValuePair<string, Tuple<string, float, string, bool>> kv in AOLSignal.m_dicSigNameUDef)
            {
                if (kv.Value.Item4)
                {
                    m_dicSigNameUAOLSignal.Add(kv.Key, new AOLSignal(kv.Value.Item1));
                }
            }
        }
    }
}
