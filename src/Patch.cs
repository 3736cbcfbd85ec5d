/// <summary>
/// Thin facade over GameEnginePatch. Every member reads the engine's current value on each access.
/// </summary>
public class Patch : GameEngineSingleton<Patch> {
    /// <summary>
    /// The plist.
    /// </summary>
    public GameEnginePropertyList plist { get { return GameEngineSingleton<GameEnginePatch>.Instance.plist; } }

    /// <summary>
    /// Gets a value indicating whether this instance is downloading.
    /// </summary>
    /// <value><c>true</c> if this instance is downloading; otherwise, <c>false</c>.</value>
    public bool isDownloading { get { return GameEngineSingleton<GameEnginePatch>.Instance.isDownloading; } }

    /// <summary>
    /// Gets a value indicating whether this instance has downloaded.
    /// </summary>
    /// <value><c>true</c> if this instance has downloaded; otherwise, <c>false</c>.</value>
    public bool hasDownloaded { get { return GameEngineSingleton<GameEnginePatch>.Instance.hasDownloaded; } }
}
