/// <summary>
/// Grants the income lines a server reply carries to the player.
/// </summary>
public class CIncomeManager
{
    /// <summary>
    /// Each line is granted by its type (1 coin, 2 cash, 3 bag prop nID); an absent income grants nothing
    /// and gives an empty CIncomeObj.
    /// </summary>
    public static CIncomeObj sendIncome(JSONNode income)
    {
        CIncomeObj obj = new CIncomeObj();
        for (int i = 0; i < income.Count; i++)
        {
            CTBLInfo.ST_Income line = new CTBLInfo.ST_Income();
            line.nType = income[i]["nType"].AsInt;
            line.nID = income[i]["nID"].AsInt;
            line.nNum = income[i]["nNum"].AsInt;
            line.icon = income[i]["icon"].AsInt;
            line.strName = income[i]["strName"].Value;
            switch (line.nType)
            {
                case 1:
                    CPlayerInfo.Instance.AddMoney(line.nNum);
                    break;
                case 2:
                    CPlayerInfo.Instance.AddGold(line.nNum);
                    break;
                case 3:
                    CPlayerInfo.Instance.AddBagProp(line.nID, line.nNum);
                    break;
            }
            obj.listIncome.Add(line);
        }
        return obj;
    }
}
