// Skeleton: behaviour to be written.
public class CUIMainBoard_List : CUIBase
{
    public enum EM_TabType
    {
        EM_PK,
        EM_EndLess,
    }
}
