/*
 * Holds one level's time, rotation and move counts plus its rating, turns them into a score, and
 * stores them in PlayerPrefs. Load and save build the same key prefix, e.g. world 1 level 3 gives
 * keys like "world1level3time".
 */
using UnityEngine;

public struct LevelStats 
{
    public int time;
    public int rotations;
    public int moves;
	public LevelRating levelRating;
	
	public int CalculateScore()
	{		
		// The score is 0 only when all three counts are zero or below; a mix of counts still goes
		// through the formula.
		if( time <= 0 && rotations <= 0 && moves <= 0 )
		{
			return 0;
		}
		
		float offsetPerRating = 3333f;
		
		float timeRatio		= 48.7f;
		float rotationRatio = 98.5f;
		float moveRatio 	= 102.3f;

		// Each count starts from 3333 and loses its weight per unit, floored at 0, so the top
		// score is 9999; time 20, moves 10 and rotations 5 give 2359 + 2310 + 2840 = 7509, the
		// cast cutting 2840.5 down to 2840.
		int scoreTime = (int)(offsetPerRating - ( time * timeRatio ));
		int scoreMoves = (int)(offsetPerRating - ( moves * moveRatio ));
		int scoreRot = (int) (offsetPerRating - ( rotations * rotationRatio ));
		
		
		if(scoreTime < 0)
		{
			scoreTime = 0;
		}
		
		if(scoreMoves < 0)
		{
			scoreMoves = 0;
		}
		
		if(scoreRot < 0)
		{
			scoreRot = 0;
		}
		
		return scoreTime + scoreMoves + scoreRot;
	}
	
	public static LevelStats LoadFromPlayerPrefs( int p_world, int p_level)
	{
		string prefix = "world" + p_world.ToString() + "level" + p_level.ToString();
		
		LevelStats levelStats = new LevelStats();
		levelStats.time = PlayerPrefs.GetInt( prefix + "time" );
		levelStats.rotations = PlayerPrefs.GetInt( prefix + "rotations" );
		levelStats.moves = PlayerPrefs.GetInt( prefix + "moves" );
		levelStats.levelRating = (LevelRating)PlayerPrefs.GetInt( prefix + "rating" );
		
		return levelStats;
	}
	
	public void SaveToPlayerPrefs(int p_world, int p_level)
	{
		string prefix = "world" + p_world.ToString() + "level" + p_level.ToString();
		
		PlayerPrefs.SetInt( prefix + "rotations" , rotations);
        PlayerPrefs.SetInt( prefix + "time" , time);
		PlayerPrefs.SetInt( prefix + "moves" , moves);
        PlayerPrefs.SetInt( prefix + "rating" , (int) levelRating);
		
		PlayerPrefs.Save();
		Debug.Log("Stats saved");
	}
}
