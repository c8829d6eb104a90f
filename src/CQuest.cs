/// <summary>
/// The player's daily quests and achievements as the server last reported them.
/// </summary>
public class CQuest
{
    public delegate void SyncDone();

    /// <summary>progress of param done; reward: the reward was already taken.</summary>
    public class ST_QuestInfo
    {
        public int questID;
        public int progress;
        public int param;
        public bool reward;
    }

    public static readonly CQuest Instance = new CQuest();

    private ST_QuestInfo[] m_aryQuest = new ST_QuestInfo[0];
    private ST_QuestInfo[] m_aryAchievement = new ST_QuestInfo[0];

    /// <summary>
    /// Asks the server for both lists and calls done once they are kept.
    /// </summary>
    public void SyncQuest(SyncDone done)
    {
        Server.Instance.SendToPlayer("achievement_getInfo", null, delegate (JSONNode json)
        {
            m_aryQuest = ReadQuests(json["quest"]);
            m_aryAchievement = ReadQuests(json["achievement"]);
            done();
        });
    }

    public ST_QuestInfo[] GetQuest()
    {
        return m_aryQuest;
    }

    public ST_QuestInfo[] GetAchievement()
    {
        return m_aryAchievement;
    }

    private ST_QuestInfo[] ReadQuests(JSONNode json)
    {
        ST_QuestInfo[] aryInfo = new ST_QuestInfo[json.Count];
        for (int i = 0; i < json.Count; i++)
        {
            aryInfo[i] = new ST_QuestInfo();
            aryInfo[i].questID = json[i]["questID"].AsInt;
            aryInfo[i].progress = json[i]["progress"].AsInt;
            aryInfo[i].param = json[i]["param"].AsInt;
            aryInfo[i].reward = json[i]["reward"].Value == "true";
        }
        return aryInfo;
    }
}
