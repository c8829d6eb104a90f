// Skeleton: behaviour to be written.
public class CQuest
{
    public delegate void SyncDone();

    public class ST_QuestInfo
    {
        public int questID;
        public int progress;
        public int param;
        public bool reward;
    }

    public static CQuest Instance;

    public void SyncQuest(SyncDone done)
    {
    }

    public ST_QuestInfo[] GetQuest()
    {
        return null;
    }

    public ST_QuestInfo[] GetAchievement()
    {
        return null;
    }
}
