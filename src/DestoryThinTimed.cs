// Skeleton: behaviour to be written.
using UnityEngine;

public class DestoryThinTimed : MonoBehaviour
{
    public float m_fDestoryTime;
}
