// Skeleton: behaviour to be written.
using UnityEngine;

public class StorageEffectColor : MonoBehaviour
{
    public float gradient;
}
