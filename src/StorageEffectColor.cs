using UnityEngine;

/// <summary>
/// Charge effect: its renderer's colour runs from colorFrom to colorTo over gradient seconds.
/// </summary>
public class StorageEffectColor : MonoBehaviour
{
    public float gradient;
    public Color colorFrom = Color.white;
    public Color colorTo = new Color(1f, 0.2f, 0.2f, 1f);

    private float m_fTime;

    void Update()
    {
        m_fTime += Time.deltaTime;
        gameObject.renderer.material.color = Color.Lerp(colorFrom, colorTo, gradient > 0 ? m_fTime / gradient : 1f);
    }
}
