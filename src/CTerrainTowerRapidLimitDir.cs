/*
 * Fires in bursts. Once the attack interval runs out it arms nRapidCount shots and fires one every
 * fRapidLerpTime seconds, and the interval counts down again only after the burst ends.
 */
using UnityEngine;

public class CTerrainTowerRapidLimitDir : CTerrainTowerLimitDir
{
    public int nRapidCount = 3;
    public float fRapidLerpTime = 0.3f;
    protected int nCurRapidCount = 0;
    protected float fCurLerpTime = 0;

    protected override void OnAttackCheck()
    {
        float fCurTime = Time.deltaTime;

        if (nCurRapidCount > 0)
        {
            if (fCurLerpTime > 0)
            {
                fCurLerpTime -= fCurTime;
            }

            if (fCurLerpTime <= 0)
            {
                fCurLerpTime = fRapidLerpTime;
                --nCurRapidCount;
                OnFire();
            }            
        }
        else
        {
            if (m_fCurAtkInterval > 0)
            {
                m_fCurAtkInterval -= fCurTime;
                return;
            }

            m_fCurAtkInterval = m_fAtkInterval;
            nCurRapidCount = nRapidCount;
            // Zero makes the first shot of the burst fire on the next call. With the defaults,
            // three shots follow about 0.3 seconds apart.
            fCurLerpTime = 0;
        }
    }
}
