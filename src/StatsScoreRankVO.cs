/*
 * Data for one score ranking row: level, rank, user, score and timestamp.
 */
using pumpkin.core.net;



public class StatsScoreRankVO : ValueObject {

  //members
  public int id;
  public string levelId;
  public int rank;
  public int userId;
  public string name;
  public string fbUserId;
  public uint timestamp;
  public int score;
	public int resultScore;

}
