using UnityEngine;

/// <summary>
/// Destroys its object m_fDestoryTime seconds after it starts.
/// </summary>
public class DestoryThinTimed : MonoBehaviour
{
    public float m_fDestoryTime;

    private float m_fTime;

    void Update()
    {
        m_fTime += Time.deltaTime;
        if (m_fTime >= m_fDestoryTime)
            Destroy(gameObject);
    }
}
