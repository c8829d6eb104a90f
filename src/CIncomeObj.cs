using System.Collections.Generic;

/// <summary>
/// An income as granted: the lines the server sent, for CUIIncomeShow to list.
/// </summary>
public class CIncomeObj
{
    public List<CTBLInfo.ST_Income> listIncome = new List<CTBLInfo.ST_Income>();
}
