namespace AOLUtils
{
    // A model variable; each int member is the TID of one of its tag links (0 = none).
    public class AOLVar
    {
        public string NameWORoot = "";
        public int TargetTag;
        public int RTOResultsValue;
        public int FCaseOutTag;
        public int ShadowPrice;
        public int ActiveConstraint;
        public int RTOResultsMove;
        public int ImplFlag;
        public int ImplMove;
        public int ImplTarget;
        public int CtrlLastUpdateTime1;
        public int CtrlLastUpdateTime2;
        public int DMCPUpdateFlag;
    }
}
