using UnityEngine.StandIn;

// The two scenes of the game, built in code (engine scenes are not written).
public static class Scenes
{
	public static void RegisterAll()
	{
		Engine.RegisterScene("Loading", LoadingScene.Build);
		Engine.RegisterScene("Game", GameScene.Build);
	}
}
