using UnityEngine;

/// <summary>
/// A repeating timer ticked by its owner: calls back after the first delay, then every interval
/// until Stop.
/// </summary>
public class CTimerCtrl
{
    public delegate void TimerCallback();

    private bool m_bActive = false;
    private float m_fLeft;
    private float m_fInterval;
    private TimerCallback m_dlgCallback;

    public void Start(float fFirst, float fInterval, TimerCallback callback)
    {
        m_fLeft = fFirst;
        m_fInterval = fInterval;
        m_dlgCallback = callback;
        m_bActive = true;
    }

    public bool IsActive()
    {
        return m_bActive;
    }

    public void Stop()
    {
        m_bActive = false;
        m_dlgCallback = null;
    }

    public void Update()
    {
        if (!m_bActive)
            return;
        m_fLeft -= Time.deltaTime;
        if (m_fLeft <= 0)
        {
            // At most one call per frame. The callback may stop or restart this timer.
            TimerCallback callback = m_dlgCallback;
            m_fLeft += m_fInterval;
            if (callback != null)
                callback();
        }
    }
}
