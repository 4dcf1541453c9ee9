/*
 * Status codes: DLL_OK is 0, and the following members take 1 to 4 in order.
 */
namespace WelveNex
{
    public enum ErrorCode
    {
        DLL_OK = 0,
        ERR_TAGNOTSSTAG_P,
        NO_CORRESPONDENT_MEMORY_ERROR,
        TagInPersistentBase_G,
        TagNotInPersistentBase_B
    }
}
