/*
 * Generates puzzle stages from a seed. SingleMapCreator builds a left-right mirrored block map,
 * carves blank holes and may trace a decoy shape. It then splits the map into pieces, packs the
 * pieces apart on a grid and hands a StageInfo to a callback. CreateMap runs it for every stage of
 * a chapter and returns the collected list, while CreateSingleMap builds one stage. Both set
 * currentChapter first, which SingleMapCreator reads for the chapter id, name and per-stage map
 * data. Generation runs as a Unity coroutine that yields at intervals inside its longer loops, so
 * the work spreads over frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class MapCreator : MonoBehaviour
{
	/// <summary>
	/// Bit set of directions a cell may still extend in, with Dir_Closed (no bits) marking a cell
	/// that cannot extend. In the switches below Up is y-1, Down y+1, Right x+1 and Left x-1.
	/// </summary>
	[Flags]
	protected enum Direction
	{
		Dir_Closed = 0,
		Dir_Up = 1 << 0,
		Dir_Right = 1 << 1,
		Dir_Down = 1 << 2,
		Dir_Left = 1 << 3,
	}

	[SerializeField]
	protected GameObject m_BlockObject;
	[SerializeField]
	protected GameObject m_BlockMapObject;
	[SerializeField]
	protected Transform m_BlockCreateTarget;

	[SerializeField]
	protected GameObject m_BlockControllerPrefab;
	protected GameObjectPool m_BlockControllerPool = new GameObjectPool();

	/// <summary>
	/// Filled by CreateMap and passed as the same list instance to the completion callback; the
	/// next CreateMap call clears it, so a caller that keeps the result must copy it first.
	/// </summary>
	List<StageInfo> currentStageInfos = new List<StageInfo>();
	/// <summary>
	/// Chapter that SingleMapCreator reads; every entry point sets it before generation starts.
	/// </summary>
	ChapterList.Chapter currentChapter;


	public void InitializeCreator()
	{

	}


	/// <summary>
	/// Passes no custom seed, so each stage's seed comes from hashing its own chapter id and stage
	/// number.
	/// </summary>
	public void CreateMap(ChapterList.Chapter chapterInfo, Action<int> progressCallback, Action<List<StageInfo>> complateCallback)
	{
		currentChapter = chapterInfo;
		currentStageInfos.Clear();

		StartCoroutine(CreateMap_Coroutine(chapterInfo, null, progressCallback, complateCallback));
	}

	/// <summary>
	/// With a customSeed every stage of the chapter uses that one seed, so the stages differ only
	/// through stage-dependent map data and thresholds.
	/// </summary>
	public void CreateMap(ChapterList.Chapter chapterInfo, int? customSeed, Action<int> progressCallback, Action<List<StageInfo>> complateCallback)
	{
		currentChapter = chapterInfo;
		currentStageInfos.Clear();

		StartCoroutine(CreateMap_Coroutine(chapterInfo, customSeed, progressCallback, complateCallback));
	}

	/// <summary>
	/// Builds stages one after another, waiting for each to finish before the next starts. Progress
	/// after stage j is j/AllStageCount*100, truncated, so with 4 stages the callback sees 0, 25,
	/// 50 and 75, then a final 100 just before completion. A chapter with zero stages reports 100
	/// and completes with an empty list.
	/// </summary>
	IEnumerator CreateMap_Coroutine(ChapterList.Chapter chapterInfo, int? customSeed, Action<int> progressCallback, Action<List<StageInfo>> complateCallback)
	{
		for (int j = 0; j < chapterInfo.AllStageCount; j++)
		{
			yield return StartCoroutine(SingleMapCreator(j, customSeed, (StageInfo stage) =>
			{
				currentStageInfos.Add(stage);
			}));

			progressCallback((int)(((float)j / chapterInfo.AllStageCount) * 100));
			// Runs a full garbage collection after every stage, which adds a pause per stage.
			System.GC.Collect();
		}

		progressCallback(100);
		complateCallback(currentStageInfos);
	}

	/// <summary>
	/// Leaves currentStageInfos alone. As an iterator it does nothing until the caller runs it, for
	/// example with StartCoroutine, and the stage arrives only through createCallback.
	/// </summary>
	public IEnumerator CreateSingleMap(ChapterList.Chapter chapterData, int targetStageNum, Action<StageInfo> createCallback)
	{
		currentChapter = chapterData;

		yield return StartCoroutine(SingleMapCreator(targetStageNum, null, createCallback));
	}



	// ----------------------


	IEnumerator SingleMapCreator(int currentStageNum, int? customSeed, Action<StageInfo> createCallback)
	{
		// Seed 만들기
		var fullStageId = currentChapter.Id + "_" + currentStageNum;
		int seedValue = 0;

		// Without a custom seed the seed is a hash of the chapter id, an underscore and the stage
		// number, which ties the layout to that stage.
		if (customSeed == null)
		{
			seedValue = Net_ST.I.GetHash(fullStageId);
		}
		else
		{
			seedValue = customSeed.Value;
		}

		// Every random choice below draws from this one generator in a fixed order, so adding,
		// removing or reordering a draw changes the map produced for every existing seed. A
		// negative seed wraps to a large unsigned value under C#'s default unchecked cast.
		var mersenneRandom = new MersennePrimeRandom((UInt32)seedValue);
		var mapData = currentChapter.GetMapData(currentStageNum);
		var loopCount = 0;

		// 만들 맵 사이즈
		var mapBlockCount = mersenneRandom.Next(mapData.MinBlock, mapData.MaxBlock + 1);

		var blankBlockCount = 0;
		// From BlankBlockStage on, each of BlankBlockMaxCount rolls adds one blank with a chance
		// of BlankBlockPercent. Blanks are added on top of the drawn size, so they are carved out
		// of extra cells rather than out of the playable area.
		if (currentStageNum >= mapData.BlankBlockStage)
		{
			for (int i = 0; i < mapData.BlankBlockMaxCount; i++)
			{
				if (mersenneRandom.Next(0, 100) < mapData.BlankBlockPercent)
				{
					blankBlockCount += 1;
				}
			}
		}

		mapBlockCount += blankBlockCount;

		// 빈공간 없는 가운데 라인 사이즈
		var centerBlockCount = mersenneRandom.Next(mapData.MinCenterSize, mapData.MapMaxHeight + 1);

		// mapCount, centerCount 값이 조각 수와 맞는지 확인 후 변경
		if ((mapBlockCount % 2 == 0 && centerBlockCount % 2 != 0) || (mapBlockCount % 2 == 1 && centerBlockCount % 2 != 1))
		{
			// The center column plus two equal halves holds center + 2*half cells, so center must
			// share mapBlockCount's parity. Example: 17 cells with a center of 6 becomes a center
			// of 5, leaving (17-5)/2 = 6 cells per side. At MinCenterSize the center is raised
			// instead, so it never drops below the minimum.
			if (centerBlockCount <= mapData.MinCenterSize)
			{
				centerBlockCount += 1;
			}
			else
			{
				centerBlockCount -= 1;
			}
		}

		// 한쪽에 만들어질 맵 사이즈
		var needToCreateBlockCount = (mapBlockCount - centerBlockCount) / 2;

		// 맵 만들기
		var map = new Dictionary<KeyValuePair<int, int>, int>(mapBlockCount);

		// Lays the center column at x = 0 with y starting at -centerhalf: 5 cells span -2..2 and 4
		// cells span -2..1.
		var centerhalf = centerBlockCount / 2;
		for (int i = 0; i < centerBlockCount; i++)
		{
			map.Add(new KeyValuePair<int, int>(0, i - centerhalf), 0);
		}

		// Grows only the right half (x >= 0) in sweeps over a snapshot of current cells. Each cell
		// first tries its right neighbour within MapMaxWidth/2. A cell off the center column then
		// tries a random vertical neighbour within MapMaxHeight/2, then the opposite one. Center
		// cells never grow vertically, so the column keeps its drawn height.
		while (needToCreateBlockCount > 0)
		{
			var currentPositions = map.Keys.ToList();
			for (int i = 0; i < currentPositions.Count && needToCreateBlockCount > 0; i++)
			{
				var nextBlock = new KeyValuePair<int, int>(currentPositions[i].Key + 1, currentPositions[i].Value);

				if (!(map.ContainsKey(nextBlock)) && Mathf.Abs(nextBlock.Key) <= mapData.MapMaxWidth / 2)
				{
					map.Add(nextBlock, 0);
					needToCreateBlockCount--;
				}
				else if (currentPositions[i].Key == 0)
				{
					continue;
				}
				else
				{
					// Chooses which vertical side to try first. The second pair of checks tries
					// the other side, and if both are taken or out of bounds this cell adds
					// nothing in this sweep.
					var upDown = mersenneRandom.Next(0, 2); // 0 == Up, 1 == Down

					if (upDown == 0)
					{
						nextBlock = new KeyValuePair<int, int>(currentPositions[i].Key, currentPositions[i].Value - 1);

						if (!(map.ContainsKey(nextBlock)) && Mathf.Abs(nextBlock.Value) <= (mapData.MapMaxHeight / 2))
						{
							map.Add(nextBlock, 0);
							needToCreateBlockCount--;
							continue;
						}
					}
					else
					{
						nextBlock = new KeyValuePair<int, int>(currentPositions[i].Key, currentPositions[i].Value + 1);

						if (!(map.ContainsKey(nextBlock)) && Mathf.Abs(nextBlock.Value) <= (mapData.MapMaxHeight / 2))
						{
							map.Add(nextBlock, 0);
							needToCreateBlockCount--;
							continue;
						}
					}

					if (upDown == 0)
					{
						nextBlock = new KeyValuePair<int, int>(currentPositions[i].Key, currentPositions[i].Value + 1);

						if (!(map.ContainsKey(nextBlock)) && Mathf.Abs(nextBlock.Value) <= (mapData.MapMaxHeight / 2))
						{
							map.Add(nextBlock, 0);
							needToCreateBlockCount--;
						}
					}
					else
					{
						nextBlock = new KeyValuePair<int, int>(currentPositions[i].Key, currentPositions[i].Value - 1);

						if (!(map.ContainsKey(nextBlock)) && Mathf.Abs(nextBlock.Value) <= (mapData.MapMaxHeight / 2))
						{
							map.Add(nextBlock, 0);
							needToCreateBlockCount--;
						}
					}
				}
			}
		}

		var mapPositions = map.Keys.ToList();
		var isDecalcomanieInversionValue = mersenneRandom.Next(0, 100) <= 50f;
		var decalcomanieInversionValue = isDecalcomanieInversionValue ? -1 : 1;

		// Copies every x > 0 cell to -x. When the earlier roll set the inversion, y is negated
		// too, giving a point-symmetric shape instead of a mirror. Add never meets a duplicate key
		// because the grown half has no negative x.
		for (int i = 0; i < mapPositions.Count; i++)
		{
			if (mapPositions[i].Key != 0)
			{
				map.Add(new KeyValuePair<int, int>(mapPositions[i].Key * -1, mapPositions[i].Value * decalcomanieInversionValue), 0);
			}
		}

		// 빈칸 생성
		mapPositions = map.Keys.ToList();
		// Each blank comes from random candidates; only a cell whose four neighbours all exist in
		// the map is accepted, so a hole never sits on the outline. Every drawn candidate leaves
		// the list whether it is accepted or not, so no cell is tested twice. If candidates run
		// out, blankBlockCount is cut to the number actually placed.
		for (int i = 0; i < blankBlockCount; i++)
		{
			loopCount = 0;

			while (true)
			{
				if (mapPositions.Count <= 0)
				{
					blankBlockCount = i;
					break;
				}

				int blankBlockIndex = mersenneRandom.Next(0, mapPositions.Count);
				int connectCount = 0;

				if (map.ContainsKey(new KeyValuePair<int, int>(mapPositions[blankBlockIndex].Key - 1, mapPositions[blankBlockIndex].Value))) connectCount++;
				if (map.ContainsKey(new KeyValuePair<int, int>(mapPositions[blankBlockIndex].Key + 1, mapPositions[blankBlockIndex].Value))) connectCount++;
				if (map.ContainsKey(new KeyValuePair<int, int>(mapPositions[blankBlockIndex].Key, mapPositions[blankBlockIndex].Value - 1))) connectCount++;
				if (map.ContainsKey(new KeyValuePair<int, int>(mapPositions[blankBlockIndex].Key, mapPositions[blankBlockIndex].Value + 1))) connectCount++;

				if (connectCount > 3)
				{
					Debug.LogWarning("Blank!");

					// 13 marks a blank cell; the listing, growing and grouping steps below skip
					// it, but it stays in the map and in MapInfo.
					map[mapPositions[blankBlockIndex]] = 13; // Blank의 역할을 할 공간 수
					mapPositions.RemoveAt(blankBlockIndex);
					break;
				}
				else
				{
					mapPositions.RemoveAt(blankBlockIndex);

					loopCount += 1;

					// Yields a frame after every 15 rejected candidates.
					if (loopCount % 15 == 0)
					{
						yield return null;
					}
				}
			}
		}


		// 가상의 가짜 조각 위치 결정

		List<KeyValuePair<int, int>> fakeBlock = null;
		List<Direction> dirList = new List<Direction>(4);

		// Optionally traces a decoy shape over non-blank cells. It starts at a random cell, and in
		// each round every decoy cell tries one random direction it has not yet used. Claimed
		// cells are marked -1 so the decoy never takes the same cell twice. The start cell is not
		// counted, so the decoy can reach fakeBlockCount + 1 cells.
		if (currentStageNum >= mapData.FakePieceStage && mersenneRandom.Next(0, 100) < mapData.FakePiecePercent)
		{
			var fakeBlockCount = mersenneRandom.Next(0, mapData.FakePieceMaxBlock) + 1;
			fakeBlock = new List<KeyValuePair<int, int>>(fakeBlockCount);

			mapPositions = map.Where(x => x.Value != 13).Select(x => x.Key).ToList();
			var blockDirDic = new Dictionary<KeyValuePair<int, int>, Direction>();

			fakeBlock.Add(mapPositions[mersenneRandom.Next(0, mapPositions.Count)]);
			map[fakeBlock[0]] = -1;

			loopCount = 0;
			// Each round visits only the decoy cells that existed when it began. When every one of
			// them has an empty direction set, the loop ends early with fewer cells than
			// requested.
			while (fakeBlockCount > 0)
			{
				int nowCannotMakeCount = 0;

				var fakeBlockListCount = fakeBlock.Count;
				for (int j = 0; j < fakeBlockListCount; j++)
				{
					if (blockDirDic.ContainsKey(fakeBlock[j]))
					{
						if (blockDirDic[fakeBlock[j]] == Direction.Dir_Closed)
						{
							nowCannotMakeCount += 1;
							continue;
						}
					}
					else
					{
						// Stops giving new direction sets to cells once the requested count is
						// reached.
						if (fakeBlockCount <= 0)
							break;

						blockDirDic.Add(fakeBlock[j], Direction.Dir_Up | Direction.Dir_Right | Direction.Dir_Down | Direction.Dir_Left);
					}

					dirList.Clear();

					var compareDirection = blockDirDic[fakeBlock[j]];

					if ((compareDirection & Direction.Dir_Up) != 0)
					{
						dirList.Add(Direction.Dir_Up);
					}
					if ((compareDirection & Direction.Dir_Right) != 0)
					{
						dirList.Add(Direction.Dir_Right);
					}
					if ((compareDirection & Direction.Dir_Down) != 0)
					{
						dirList.Add(Direction.Dir_Down);
					}
					if ((compareDirection & Direction.Dir_Left) != 0)
					{
						dirList.Add(Direction.Dir_Left);
					}

					var pivotKv = new KeyValuePair<int, int>();

					var createDirType = dirList[mersenneRandom.Next(0, dirList.Count)];

					switch (createDirType)
					{
						case Direction.Dir_Left:
							pivotKv = new KeyValuePair<int, int>(fakeBlock[j].Key - 1, fakeBlock[j].Value);
							break;
						case Direction.Dir_Right:
							pivotKv = new KeyValuePair<int, int>(fakeBlock[j].Key + 1, fakeBlock[j].Value);
							break;
						case Direction.Dir_Up:
							pivotKv = new KeyValuePair<int, int>(fakeBlock[j].Key, fakeBlock[j].Value - 1);
							break;
						case Direction.Dir_Down:
							pivotKv = new KeyValuePair<int, int>(fakeBlock[j].Key, fakeBlock[j].Value + 1);
							break;
					}


					// Only a cell that is in the map and still 0 joins the decoy. The tried
					// direction is cleared either way, so each decoy cell tries each direction at
					// most once.
					if (map.ContainsKey(pivotKv) && map[pivotKv] == 0)
					{
						fakeBlockCount -= 1;
						map[pivotKv] = -1;
						fakeBlock.Add(pivotKv);
					}

					blockDirDic[fakeBlock[j]] = compareDirection & ~createDirType;
				}


				if (nowCannotMakeCount >= fakeBlockListCount)
				{
					break;
				}


				if (loopCount >= 15)
				{
					loopCount = 0;
					yield return null;
				}

				loopCount++;
			}

			// Every decoy cell, the start cell included, is reset to 0.
			for (int i = 0; i < fakeBlock.Count; i++)
			{
				// fakeBlock keeps the decoy's shape, while its cells return to the pool and are
				// split among the real pieces below.
				map[fakeBlock[i]] = 0;
			}
		}


		// Seeds pieceCount pieces on distinct random non-blank cells with ids 1..pieceCount.
		// Removing each chosen position keeps two seeds off the same cell.
		var pieceCount = mersenneRandom.Next(mapData.MinPiece, mapData.MaxPiece + 1);

		mapPositions = map.Where(x => x.Value != 13).Select(x => x.Key).ToList();
		var blockPositions = new List<KeyValuePair<int, int>>(pieceCount);     // 조각 시작 포지션
		var blockExtDic = new Dictionary<KeyValuePair<int, int>, Direction>(mapPositions.Count);
		var pieceBlockCount = new int[pieceCount];

		// 조각 시작 포지션 지정
		for (int i = 0; i < pieceCount; i++)
		{
			int mapPositionIndex = mersenneRandom.Next(0, mapPositions.Count);

			blockPositions.Add(new KeyValuePair<int, int>(mapPositions[mapPositionIndex].Key, mapPositions[mapPositionIndex].Value));
			map[mapPositions[mapPositionIndex]] = i + 1;

			mapPositions.RemoveAt(mapPositionIndex);
		}

		var checkFilled = false;
		mapPositions = map.Where(x => x.Value != 13).Select(x => x.Key).ToList();
		dirList.Clear();

		Dictionary<KeyValuePair<int, int>, int> mapClone = null;

		loopCount = 0;
		// Grows all pieces in sweeps until a sweep claims nothing. mapClone refers to the same
		// dictionary as map, so a cell claimed early in a sweep is seen with its piece id when the
		// sweep reaches it and can grow in that same sweep.
		while (checkFilled != true)
		{
			checkFilled = true;
			mapClone = map;

			for (int j = 0; j < mapPositions.Count; j++)
			{
				if (mapClone[mapPositions[j]] == 0)
				{
					continue;
				}

				// pieceBlockCount counts cells added beyond each seed, so growth stops after 5
				// additions, a piece of at most 6 cells at this point. The filling steps below can
				// still enlarge it.
				if (pieceBlockCount[mapClone[mapPositions[j]] - 1] >= 5)
				{
					continue;
				}

				// A cell's direction set starts full on its first visit. It becomes Dir_Closed
				// only when a visit tries every direction and finds none free; a cell that did
				// grow keeps all its directions for the next sweep.
				if (blockExtDic.ContainsKey(mapPositions[j]))
				{
					if (blockExtDic[mapPositions[j]] == Direction.Dir_Closed)
					{
						continue;
					}
				}
				else
				{
					blockExtDic.Add(mapPositions[j], Direction.Dir_Up | Direction.Dir_Right | Direction.Dir_Down | Direction.Dir_Left);
				}

				dirList.Clear();

				var compareDirection = blockExtDic[mapPositions[j]];

				if ((compareDirection & Direction.Dir_Up) != 0)
				{
					dirList.Add(Direction.Dir_Up);
				}
				if ((compareDirection & Direction.Dir_Right) != 0)
				{
					dirList.Add(Direction.Dir_Right);
				}
				if ((compareDirection & Direction.Dir_Down) != 0)
				{
					dirList.Add(Direction.Dir_Down);
				}
				if ((compareDirection & Direction.Dir_Left) != 0)
				{
					dirList.Add(Direction.Dir_Left);
				}

				// Tries the open directions in random order and claims the first neighbour that is
				// in the map and still 0, at most one claim per cell per sweep.
				while (true)
				{
					if (dirList.Count <= 0)
					{
						blockExtDic[mapPositions[j]] = Direction.Dir_Closed; // 확장이 불가능한 폐쇄된 블록 처리 (0)
						break;
					}

					int randomBlock = mersenneRandom.Next(0, dirList.Count);
					var pivotKv = mapPositions[j];

					switch (dirList[randomBlock])
					{
						case Direction.Dir_Up:
							pivotKv = new KeyValuePair<int, int>(mapPositions[j].Key, mapPositions[j].Value - 1);
							break;
						case Direction.Dir_Right:
							pivotKv = new KeyValuePair<int, int>(mapPositions[j].Key + 1, mapPositions[j].Value);
							break;
						case Direction.Dir_Down:
							pivotKv = new KeyValuePair<int, int>(mapPositions[j].Key, mapPositions[j].Value + 1);
							break;
						case Direction.Dir_Left:
							pivotKv = new KeyValuePair<int, int>(mapPositions[j].Key - 1, mapPositions[j].Value);
							break;
					}

					dirList.RemoveAt(randomBlock);

					if (map.ContainsKey(pivotKv) && map[pivotKv] == 0)
					{
						map[pivotKv] = map[mapPositions[j]];
						pieceBlockCount[map[pivotKv] - 1] += 1;
						checkFilled = false;

						break;
					}
				}
			}

			loopCount += 1;

			if (loopCount % 15 == 0)
			{
				yield return null;
			}
		}

		mapPositions = map.Where(x => x.Value != 13).Select(x => x.Key).ToList(); // 영역 지정 라인
		var unreachedBlockCount = 0; // 아무 피스에도 속해 있지 않은 블록 수

		loopCount = 0;
		// Gives each cell still at 0 to the neighbouring piece with the smallest pieceBlockCount,
		// checking Up, Left, Down and Right, with ties going to the earlier one. Sweeps repeat
		// until no such cells remain or a sweep leaves the same number as the sweep before. The
		// first sweep compares against 0, so it stops at once when nothing is unreached. Sizes are
		// not updated here, so the comparisons use the counts from growth.
		while (true)
		{
			var lastUnreachedBlockCount = unreachedBlockCount;
			unreachedBlockCount = 0;

			for (int i = 0; i < mapPositions.Count; i++)
			{
				if (map[mapPositions[i]] == 0)
				{
					int connectPiece = -1;

					// 주변 검색 (갈 수 있는 곳의 Length, Width만큼 등)
					var connectPos = new KeyValuePair<int, int>(mapPositions[i].Key, mapPositions[i].Value - 1); // Up
					if (map.ContainsKey(connectPos) && map[connectPos] != 0 && map[connectPos] != 13)
					{
						if (connectPiece == -1)
						{
							connectPiece = map[connectPos];
						}
						else if (pieceBlockCount[map[connectPos] - 1] < pieceBlockCount[connectPiece - 1])
						{
							connectPiece = map[connectPos];
						}
					}

					connectPos = new KeyValuePair<int, int>(mapPositions[i].Key - 1, mapPositions[i].Value); // Left
					if (map.ContainsKey(connectPos) && map[connectPos] != 0 && map[connectPos] != 13)
					{
						if (connectPiece == -1)
						{
							connectPiece = map[connectPos];
						}
						else if (pieceBlockCount[map[connectPos] - 1] < pieceBlockCount[connectPiece - 1])
						{
							connectPiece = map[connectPos];
						}
					}

					connectPos = new KeyValuePair<int, int>(mapPositions[i].Key, mapPositions[i].Value + 1); // Down
					if (map.ContainsKey(connectPos) && map[connectPos] != 0 && map[connectPos] != 13)
					{
						if (connectPiece == -1)
						{
							connectPiece = map[connectPos];
						}
						else if (pieceBlockCount[map[connectPos] - 1] < pieceBlockCount[connectPiece - 1])
						{
							connectPiece = map[connectPos];
						}
					}

					connectPos = new KeyValuePair<int, int>(mapPositions[i].Key + 1, mapPositions[i].Value); // Right
					if (map.ContainsKey(connectPos) && map[connectPos] != 0 && map[connectPos] != 13)
					{
						if (connectPiece == -1)
						{
							connectPiece = map[connectPos];
						}
						else if (pieceBlockCount[map[connectPos] - 1] < pieceBlockCount[connectPiece - 1])
						{
							connectPiece = map[connectPos];
						}
					}

					if (connectPiece == -1)
					{
						unreachedBlockCount += 1;
					}
					else
					{
						map[mapPositions[i]] = connectPiece;
					}
				}
			}

			if (lastUnreachedBlockCount == unreachedBlockCount)
				break;

			if (unreachedBlockCount <= 0)
				break;

			if (loopCount % 15 == 0)
			{
				yield return null;
			}
			loopCount++;
		}

		// Cells that no piece reached are removed from the map, so they end up neither playable
		// nor blank.
		for (int i = 0; i < mapPositions.Count; i++)
		{
			if (map[mapPositions[i]] == 0)
			{
				Debug.LogWarning("Unreached Block Found at : " + mapPositions[i].Key + ", " + mapPositions[i].Value + " / in seed by : " + seedValue);
				map.Remove(mapPositions[i]);
			}
		}

		// Recounts the true size of each piece from the map after growth and filling. Any value
		// that is neither a piece id nor 13 is logged as an error.
		for (int j = 0; j < pieceCount; j++)
		{
			pieceBlockCount[j] = 0;
		}


		var mapValueList = map.Values.ToList();
		for (int i = 0; i < mapValueList.Count; i++)
		{
			var customMapArrayValue = mapValueList[i];
			if (customMapArrayValue > 0 && customMapArrayValue <= pieceCount)
			{
				pieceBlockCount[customMapArrayValue - 1] += 1;
			}
			else
			{
				if (customMapArrayValue != 13)
				{
					Debug.LogError("MapValueError!!");
				}
			}
		}

		// 1블록짜리 피스 삭제

		var deletedPieceCount = 0;
		// Collects the cells of pieces that have only one cell. Each sweep merges the first such
		// cell that has a non-blank neighbour into the smallest neighbouring piece (Right, Left,
		// Down, Up, ties to the earlier) and then starts over, so there is one merge per sweep.
		// The loop stops when at most one single-cell piece remains or a sweep merges nothing, so
		// one may survive.
		var onceBlocks = map.Where(x => x.Value != 13 && pieceBlockCount[x.Value - 1] <= 1).ToList();

		loopCount = 0;

		var lastOneBlocks = 0;
		while (true)
		{
			if (onceBlocks.Count <= 1)
				break;

			if (lastOneBlocks == onceBlocks.Count)
				break;

			lastOneBlocks = onceBlocks.Count;

			for (int i = 0; i < onceBlocks.Count; i++)
			{
				int connectPiece = -1;

				// 주변 검색 (갈 수 있는 곳의 Length, Width만큼 등)
				var connectPos = new KeyValuePair<int, int>(onceBlocks[i].Key.Key + 1, onceBlocks[i].Key.Value); // Right
				if (map.ContainsKey(connectPos) && map[connectPos] != 13)
				{
					connectPiece = map[connectPos];
				}

				connectPos = new KeyValuePair<int, int>(onceBlocks[i].Key.Key - 1, onceBlocks[i].Key.Value); // Left
				if (map.ContainsKey(connectPos) && map[connectPos] != 13)
				{
					if (connectPiece == -1)
					{
						connectPiece = map[connectPos];
					}
					else if (pieceBlockCount[map[connectPos] - 1] < pieceBlockCount[connectPiece - 1])
					{
						connectPiece = map[connectPos];
					}
				}

				connectPos = new KeyValuePair<int, int>(onceBlocks[i].Key.Key, onceBlocks[i].Key.Value + 1); // Down
				if (map.ContainsKey(connectPos) && map[connectPos] != 13)
				{
					if (connectPiece == -1)
					{
						connectPiece = map[connectPos];
					}
					else if (pieceBlockCount[map[connectPos] - 1] < pieceBlockCount[connectPiece - 1])
					{
						connectPiece = map[connectPos];
					}
				}

				connectPos = new KeyValuePair<int, int>(onceBlocks[i].Key.Key, onceBlocks[i].Key.Value - 1); // Up
				if (map.ContainsKey(connectPos) && map[connectPos] != 13)
				{
					if (connectPiece == -1)
					{
						connectPiece = map[connectPos];
					}
					else if (pieceBlockCount[map[connectPos] - 1] < pieceBlockCount[connectPiece - 1])
					{
						connectPiece = map[connectPos];
					}
				}

				if (connectPiece != -1)
				{
					map[onceBlocks[i].Key] = connectPiece;
					deletedPieceCount += 1;

					onceBlocks.RemoveAt(i);

					break;
				}
			}


			if (loopCount % 15 == 0)
			{
				yield return null;
			}

			loopCount++;
		}

		// 가짜 조각을 포함한 조각 수
		int pieceCountWithFakeBlock = pieceCount + (fakeBlock == null ? 0 : 1);
		var fullPieceList = new Dictionary<int, List<KeyValuePair<int, int>>>(pieceCountWithFakeBlock);
		mapPositions = map.Keys.ToList();

		// Groups cells by piece id. The first cell met in map's key order is stored as an absolute
		// position and later cells as offsets from it, so offsets may be negative. Ids lost to
		// merges leave gaps in the id set.
		for (int j = 0; j < mapPositions.Count; j++)
		{
			switch (map[mapPositions[j]])
			{
				case 0: continue;
				case 13: continue;
			}

			int pieceId = map[mapPositions[j]];

			if (!(fullPieceList.ContainsKey(pieceId)))
			{
				fullPieceList.Add(pieceId, new List<KeyValuePair<int, int>>());
			}

			if (fullPieceList[pieceId].Count <= 0)
			{
				fullPieceList[pieceId].Add(new KeyValuePair<int, int>(mapPositions[j].Key, mapPositions[j].Value));
			}
			else
			{
				fullPieceList[pieceId].Add(new KeyValuePair<int, int>(mapPositions[j].Key - fullPieceList[pieceId][0].Key, mapPositions[j].Value - fullPieceList[pieceId][0].Value));
			}
		}


		// The decoy becomes piece -2, laid out the same way from the shape recorded in fakeBlock.
		if (fakeBlock != null)
		{
			// 가짜 조각 마지막에 포함
			fullPieceList.Add(-2, new List<KeyValuePair<int, int>>());
			fullPieceList[-2].Add(new KeyValuePair<int, int>(fakeBlock[0].Key, fakeBlock[0].Value));

			for (int j = 1; j < fakeBlock.Count; j++)
			{
				fullPieceList[-2].Add(new KeyValuePair<int, int>(fakeBlock[j].Key - fakeBlock[0].Key, fakeBlock[j].Value - fakeBlock[0].Value));
			}
		}

		// 첫블록 포지션 0,0 초기화
		var fullPieceDicKeyList = fullPieceList.Keys.ToList();
		// Replaces each anchor's absolute position with (0,0), so every list holds only offsets
		// from its first cell.
		for (int i = 0; i < fullPieceDicKeyList.Count; i++)
		{
			fullPieceList[fullPieceDicKeyList[i]][0] = new KeyValuePair<int, int>(0, 0);
		}


		// 전체 조각 배치
		var pieceMapWidth = 21;
		var pieceMapHeight = 9;

		// Packing grid, starting at 21 x 9: 0 is free, -1 is a spacer and any other value is a
		// piece id.
		var pieceMap = new int[pieceMapWidth, pieceMapHeight];

		loopCount = 0;
		// Each round picks a random remaining piece and scans row by row, left to right, for the
		// first free cell where the piece fits. It fits when every offset from that anchor lands
		// inside the grid on a cell that is still 0, so spacers block placement too.
		while (true)
		{
			if (fullPieceDicKeyList.Count <= 0)
			{
				break;
			}

			int pieceListingItemId = fullPieceDicKeyList[mersenneRandom.Next(0, fullPieceDicKeyList.Count)];
			var checkResult = false;

			for (int y = 0; y < pieceMapHeight && checkResult == false; y++)
			{
				for (int x = 0; x < pieceMapWidth && checkResult == false; x++)
				{
					if (pieceMap[x, y] != 0)
					{
						continue;
					}

					var matchList = fullPieceList[pieceListingItemId];    // 피스 Dic에서 안겹치는 피스 선정

					for (int i = 0; i < matchList.Count; i++)
					{
						var matchItem = matchList[i];

						if (x + matchItem.Key < 0 || x + matchItem.Key >= pieceMapWidth)
						{
							checkResult = false;
							break;
						}

						if (y + matchItem.Value < 0 || y + matchItem.Value >= pieceMapHeight)
						{
							checkResult = false;
							break;
						}

						if (pieceMap[x + matchItem.Key, y + matchItem.Value] != 0)
						{
							checkResult = false;
							break;
						}

						checkResult = true;
					}


					if (checkResult)
					{

						for (int i = 0; i < matchList.Count; i++)
						{
							var matchItem = matchList[i];

							pieceMap[x + matchItem.Key, y + matchItem.Value] = pieceListingItemId;



							// Around each placed cell, free neighbours in all eight directions
							// become -1 spacers, so no two pieces touch, not even at corners.
							if ((x + matchItem.Key - 1 >= 0 && x + matchItem.Key - 1 < pieceMapWidth) && pieceMap[x + matchItem.Key - 1, y + matchItem.Value] == 0)
							{
								pieceMap[x + matchItem.Key - 1, y + matchItem.Value] = -1;
							}

							if (x + matchItem.Key + 1 >= 0 && x + matchItem.Key + 1 < pieceMapWidth && pieceMap[x + matchItem.Key + 1, y + matchItem.Value] == 0)
							{
								pieceMap[x + matchItem.Key + 1, y + matchItem.Value] = -1;
							}

							if (y + matchItem.Value + 1 >= 0 && y + matchItem.Value + 1 < pieceMapHeight && pieceMap[x + matchItem.Key, y + matchItem.Value + 1] == 0)
							{
								pieceMap[x + matchItem.Key, y + matchItem.Value + 1] = -1;
							}

							if (y + matchItem.Value - 1 >= 0 && y + matchItem.Value - 1 < pieceMapHeight && pieceMap[x + matchItem.Key, y + matchItem.Value - 1] == 0)
							{
								pieceMap[x + matchItem.Key, y + matchItem.Value - 1] = -1;
							}



							if ((x + matchItem.Key - 1 >= 0 && x + matchItem.Key - 1 < pieceMapWidth) && ((y + matchItem.Value - 1 >= 0 && y + matchItem.Value - 1 < pieceMapHeight)) && pieceMap[x + matchItem.Key - 1, y + matchItem.Value - 1] == 0)
							{
								pieceMap[x + matchItem.Key - 1, y + matchItem.Value - 1] = -1;
							}

							if ((x + matchItem.Key - 1 >= 0 && x + matchItem.Key - 1 < pieceMapWidth) && (y + matchItem.Value + 1 >= 0 && y + matchItem.Value + 1 < pieceMapHeight) && pieceMap[x + matchItem.Key - 1, y + matchItem.Value + 1] == 0)
							{
								pieceMap[x + matchItem.Key - 1, y + matchItem.Value + 1] = -1;
							}

							if (x + matchItem.Key + 1 >= 0 && x + matchItem.Key + 1 < pieceMapWidth && y + matchItem.Value + 1 >= 0 && y + matchItem.Value + 1 < pieceMapHeight && pieceMap[x + matchItem.Key + 1, y + matchItem.Value + 1] == 0)
							{
								pieceMap[x + matchItem.Key + 1, y + matchItem.Value + 1] = -1;
							}

							if (x + matchItem.Key + 1 >= 0 && x + matchItem.Key + 1 < pieceMapWidth && y + matchItem.Value - 1 >= 0 && y + matchItem.Value - 1 < pieceMapHeight && pieceMap[x + matchItem.Key + 1, y + matchItem.Value - 1] == 0)
							{
								pieceMap[x + matchItem.Key + 1, y + matchItem.Value - 1] = -1;
							}
						}

						fullPieceDicKeyList.Remove(pieceListingItemId);
						break;
					}
				}
			}

			// When the drawn piece fits nowhere, the grid grows by one column and one row and the
			// next round draws again from the same remaining pieces. New edge cells next to a cell
			// with a positive id become spacers, which keeps the no-touch rule across the old
			// border.
			if (checkResult == false)
			{
				var tempArray = new int[pieceMapWidth + 1, pieceMapHeight + 1];
				for (int i = 0; i < pieceMapHeight; i++)
				{
					for (int j = 0; j < pieceMapWidth; j++)
					{
						tempArray[j, i] = pieceMap[j, i];
					}
				}
				for (int i = 0; i < pieceMapHeight; i++)
				{
					if (pieceMap[pieceMapWidth - 1, i] > 0)
					{
						tempArray[pieceMapWidth, i] = -1;
					}
				}
				for (int i = 0; i < pieceMapWidth; i++)
				{
					if (pieceMap[i, pieceMapHeight - 1] > 0)
					{
						tempArray[i, pieceMapHeight] = -1;
					}
				}

				pieceMap = tempArray;
				pieceMapWidth += 1;
				pieceMapHeight += 1;
			}



			// Yields a frame on every fifteenth packing round, starting with the first.
			if (loopCount % 15 == 0)
			{
				yield return null;
			}
			loopCount++;
		}

		// Trims the grid to the highest column and row holding a piece id, plus one, measured from
		// (0,0). Example: if the furthest piece cell is at x 14 and y 7, the grid becomes 15 x 8.
		// Free cells turn into -1, so in the final map -1 means empty.
		var realSizeWidth = 0;
		var realSizeHeight = 0;
		// 할당된 배열 사이즈 조정
		for (int i = 0; i < pieceMapHeight; i++)
		{
			for (int j = 0; j < pieceMapWidth; j++)
			{
				if (pieceMap[j, i] != 0 && pieceMap[j, i] != -1)
				{
					if (realSizeWidth < j)
					{
						realSizeWidth = j;
					}

					if (realSizeHeight < i)
					{
						realSizeHeight = i;
					}
				}
			}
		}
		realSizeWidth += 1;
		realSizeHeight += 1;

		var realSizeMap = new int[realSizeWidth, realSizeHeight];
		for (int i = 0; i < realSizeHeight; i++)
		{
			for (int j = 0; j < realSizeWidth; j++)
			{
				if (pieceMap[j, i] == 0)
				{
					realSizeMap[j, i] = -1;
				}
				else
				{
					realSizeMap[j, i] = pieceMap[j, i];
				}
			}
		}
		pieceMap = realSizeMap;
		pieceMapWidth = realSizeWidth;
		pieceMapHeight = realSizeHeight;

		Debug.Log("Created in - current : " + currentStageNum + " / seed : " + seedValue + " / mapCount : " + mapBlockCount + " / center : " + centerBlockCount + " / pieces : " + fullPieceList.Count + " / blocking_blocks : " + blankBlockCount + " / fakeBlock? : " + !(fakeBlock == null) + (fakeBlock == null ? string.Empty : " / fakeBlockCount : " + fakeBlock.Count) + " / pieceMap : " + pieceMapWidth + ", " + pieceMapHeight + " / deletedPieceCount : " + deletedPieceCount);

		// PieceCount is the number of fullPieceList entries, so it includes the decoy and leaves
		// out pieces merged away.
		var stageInfo = new StageInfo()
		{
			Seed = seedValue,
			StageName = currentChapter.ChapterName + " - " + currentStageNum,
			PieceCount = fullPieceList.Count,
			PieceMapWidth = pieceMapWidth,
			PieceMapHeight = pieceMapHeight,
			PieceMapInfo = pieceMap
		};

		// Ids 1 to 4 get fixed colours. Removing four numbers from the pool 1..12 leaves eight,
		// which go at random, without repeats, to ids 5 to 12. Piece ids above 12 get no colour
		// here.
		var colorList = Enumerable.Range(1, 12).ToList();
		stageInfo.BlockColors.Clear();

		colorList.Remove(3);
		colorList.Remove(2);
		colorList.Remove(9);
		colorList.Remove(7);

		stageInfo.BlockColors.Add(1, BlockColor.BlockColorEnum.Color_03);
		stageInfo.BlockColors.Add(2, BlockColor.BlockColorEnum.Color_02);
		stageInfo.BlockColors.Add(3, BlockColor.BlockColorEnum.Color_09);
		stageInfo.BlockColors.Add(4, BlockColor.BlockColorEnum.Color_07);

		var colorCount = colorList.Count;
		for (int i = 0; i < colorCount; i++)
		{
			int itemId = mersenneRandom.Next(0, colorList.Count);
			stageInfo.BlockColors.Add(5 + i, (BlockColor.BlockColorEnum)colorList[itemId]);
			colorList.RemoveAt(itemId);
		}

		// The decoy's colour is drawn without excluding colours already given to real pieces, so
		// it can match one.
		if (fakeBlock != null)
			stageInfo.BlockColors.Add(-2, (BlockColor.BlockColorEnum)mersenneRandom.Next(1, 13));

		mapPositions = map.Keys.ToList();

		// MapInfo receives every remaining map cell with its value, blanks (13) included.
		for (int i = 0; i < mapPositions.Count; i++)
		{
			stageInfo.MapInfo.Add(mapPositions[i], map[mapPositions[i]]);
		}

		stageInfo.PieceInfo = fullPieceList;

		// Waits one frame before handing the result to createCallback.
		yield return null;

		createCallback(stageInfo);

	}
}
