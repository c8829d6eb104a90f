// Skeleton: behaviour to be written.
using System.Collections.Generic;

public class CIncomeObj
{
    public List<CTBLInfo.ST_Income> listIncome;
}
