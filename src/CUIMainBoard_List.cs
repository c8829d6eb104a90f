/// <summary>
/// The main board's ranking list; its tabs name the list a ranking row is shown for.
/// </summary>
public class CUIMainBoard_List : CUIBase
{
    public enum EM_TabType
    {
        EM_PK,
        EM_EndLess,
    }
}
