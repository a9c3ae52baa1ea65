/// <summary>
/// Holds one level result for a player: scene name, points, award and play time, all left mutable
/// so that BasePlayer.UpdateScore can overwrite them.
/// </summary>
public class BaseLevel
{
	public enum LevelAward { gold, silver, bronze }

	public class Level
	{
		public string Name;
		public int Points;
		public LevelAward levelAward;
		public float LevelPlayTime;

		public Level(string sceneName, int points, LevelAward award, float time)
		{
			Name = sceneName;
			Points = points;
			levelAward = award;
			LevelPlayTime = time;
		}
	}
}
