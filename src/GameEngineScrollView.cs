using UnityEngine.UI;

/// <summary>
/// The game's scroll list (a ScrollRect).
/// </summary>
public class GameEngineScrollView : ScrollRect
{
}
