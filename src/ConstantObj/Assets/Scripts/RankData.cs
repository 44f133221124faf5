/*
 * Holder for one leaderboard row. The parameterless constructor sets rank -1, zero score and
 * ranking, and empty strings; HttpSocket fills rows through the full constructor.
 */
using UnityEngine;

public class RankData {
	public int		rank;
	public int		ranking;
	public string	country;
	public string	name;
	public int		score;
	public string	level;
	public string	snsId;

	public RankData() {
		rank = -1;
		score = ranking = 0;
		snsId = level = name = country = string.Empty;
	}

	public RankData(int _rank, int _ranking, string _country, string _name, int _score, string _level, string _snsId) {
		rank		= _rank;
		ranking		= _ranking;
		country		= _country;
		name		= _name;
		score		= _score;
		level		= _level;
		snsId		= _snsId;
	}
}
