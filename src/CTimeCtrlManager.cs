using System.Collections.Generic;

/// <summary>
/// Named timers ticked once a frame by GameMain.
/// </summary>
public class CTimeCtrlManager
{
    private static CTimeCtrlManager m_Instance = null;
    public static CTimeCtrlManager Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new CTimeCtrlManager();
            }
            return m_Instance;
        }
    }

    private Dictionary<string, CTimerCtrl> m_dicTimers = new Dictionary<string, CTimerCtrl>();

    /// <summary>Starts the timer of this id, replacing a running one of the same id.</summary>
    public void StartTimer(string id, float fFirst, float fInterval, CTimerCtrl.TimerCallback callback)
    {
        StopTimer(id);
        CTimerCtrl timer = new CTimerCtrl();
        timer.Start(fFirst, fInterval, callback);
        m_dicTimers.Add(id, timer);
    }

    public void StopTimer(string id)
    {
        CTimerCtrl timer;
        if (m_dicTimers.TryGetValue(id, out timer))
        {
            timer.Stop();
            m_dicTimers.Remove(id);
        }
    }

    public void Update()
    {
        // Ticks a copy: callbacks may stop or start timers. A stopped timer does nothing, a new one
        // waits for the next frame.
        foreach (CTimerCtrl timer in new List<CTimerCtrl>(m_dicTimers.Values))
        {
            timer.Update();
        }
    }
}
