/// <summary>
/// Callback type taking one JSONNode, matching GameMain's login reply handler.
/// </summary>
public delegate void OnData(JSONNode json);
