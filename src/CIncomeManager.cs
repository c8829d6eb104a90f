// Skeleton: behaviour to be written.
public class CIncomeManager
{
    public static CIncomeObj sendIncome(JSONNode income)
    {
        return null;
    }
}
