/// <summary>
/// The tutorial state; the server sends the progress as "guideStep".
/// </summary>
public class CStartHelperMgr
{
    private static CStartHelperMgr m_Instance = null;
    public static CStartHelperMgr Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CStartHelperMgr();
            }
            return m_Instance;
        }
    }

    public int nStartHelpProgress = 0;
}
