/*
 * Data holder for one stage: a seed and name, an int-keyed color table, a map from (int, int)
 * pairs to ints, per-key lists of pairs, and a 2D grid.
 */
using UnityEngine;
using System.Collections.Generic;



public class StageInfo
{
	public int Seed=-1;

	public string StageName = string.Empty;

	public Dictionary<int, BlockColor.BlockColorEnum> BlockColors = new Dictionary<int,BlockColor.BlockColorEnum>();

	/// <summary>
	/// KeyValuePair keys compare by value, so equal coordinate pairs find the same entry.
	/// </summary>
	public Dictionary<KeyValuePair<int, int>, int> MapInfo = new Dictionary<KeyValuePair<int, int>, int>();

	public Dictionary<int, List<KeyValuePair<int, int>>> PieceInfo = new Dictionary<int, List<KeyValuePair<int, int>>>();

	public int PieceCount = 0;

	public int PieceMapWidth = 0;
	public int PieceMapHeight = 0;
	/// <summary>
	/// Null until assigned; nothing here allocates it.
	/// </summary>
	public int[,] PieceMapInfo;
}
