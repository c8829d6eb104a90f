// Skeleton: behaviour to be written.
public class CUIFight : CUIBase
{
    public float m_fMaxComboTime;

    public void SetCombo(int combo)
    {
    }
}
