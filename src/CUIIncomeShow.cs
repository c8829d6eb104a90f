// Skeleton: behaviour to be written.
public class CUIIncomeShow : CUIBase
{
    public static void Show(CIncomeObj obj, bool flag = true)
    {
    }
}
