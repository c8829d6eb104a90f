/*
 * Quest-reward result codes: 0 success, 1 reward already held, 2 error.
 */
namespace Assets.Common
{
    public enum EM_QUEST_REWARD
    {
        EQR_OK = 0,
        EQR_ALREADY_HAS = 1,
        EQR_ERR = 2,
    }
}
