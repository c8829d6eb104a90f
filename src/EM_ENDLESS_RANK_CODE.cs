/*
 * Endless-ranking result codes: 0 means success and 1 an error.
 */
namespace Assets.Common
{
    public enum EM_ENDLESS_RANK_CODE
    {
        EERC_OK = 0,
        EERC_ERR = 1,
    }
}
