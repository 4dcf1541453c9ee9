namespace AOLUtils
{
    public static class EncryptUtils
    {
        public static void FormulaProtectionInit()
        {
            // Formula text is kept plain: there is nothing to set up.
        }
    }
}
