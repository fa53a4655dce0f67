/*
 * Checks the stage generator and the chapter segment lookup. Generate drives
 * MapCreator.CreateSingleMap frame by frame until its callback fires. Dump flattens a StageInfo
 * into one string so two generations can be compared whole. Shape moves a piece's cells to the
 * origin so its board, field and definition copies can be compared. One test repeats a generation,
 * one samples every chapter and cross-checks board, field and pieces, and one builds a chapter by
 * hand to check GetMapData and the final-stage flag.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Cell = System.Collections.Generic.KeyValuePair<int, int>;

public class MapRulesTests
{
    // As GameManager.CreateMap does: MapCreator.CreateSingleMap on an active creator, frames until done.
    static StageInfo Generate(int chapterId, int stage)
    {
        // The coroutine needs a live component to run on, so each call makes a new GameObject, and
        // nothing here destroys it.
        MapCreator creator = new GameObject("MapCreator").AddComponent<MapCreator>();
        StageInfo result = null;
        // The callback is the only way the stage comes out, so result stays null until the
        // generator finishes.
        creator.StartCoroutine(creator.CreateSingleMap(ChapterList.GetChapter(chapterId), stage, s => result = s));
        // The loop ends once the callback has fired or after 1000 frames, and the NotNull assert
        // turns a generator that never finishes into a failure instead of a hang.
        for (int i = 0; i < 1000 && result == null; i++)
            EngineHost.Frame();
        Assert.NotNull(result);
        return result;
    }

    static string Dump(StageInfo s)
    {
        // Board cells, piece cell lists, colours and the field grid are joined in enumeration
        // order, so equal dumps need the same order as well as the same values.
        var parts = s.MapInfo.Select(kv => kv.Key + "=" + kv.Value)
            .Concat(s.PieceInfo.Select(kv => kv.Key + ":" + string.Join(" ", kv.Value)))
            .Concat(s.BlockColors.Select(kv => kv.Key + "c" + kv.Value))
            .Concat(s.PieceMapInfo.Cast<int>().Select(v => v.ToString()));
        // The field size leads, so grids of different shape with the same flattened contents still
        // dump differently.
        return s.PieceMapWidth + "x" + s.PieceMapHeight + "|" + string.Join(";", parts);
    }

    // A piece's cells moved to the origin, so two placements of one piece compare equal.
    static string Shape(IEnumerable<Cell> cells)
    {
        var list = cells.ToList();
        // Subtracting the smallest x and the smallest y puts the lowest corner at 0,0, so cells
        // (3,5),(4,5),(4,6) become 0,0 1,0 1,1; an empty list makes Min throw.
        int x0 = list.Min(c => c.Key), y0 = list.Min(c => c.Value);
        // Sorting the text pairs makes the result independent of the order the cells arrive in.
        return string.Join(" ", list.Select(c => (c.Key - x0) + "," + (c.Value - y0)).OrderBy(t => t));
    }

    // The same chapter and stage give the same stage (seed from the chapter and stage), another stage another one.
    [Fact]
    public void SameChapterAndStageGiveTheSameStage()
    {
        Isolated.Run(() =>
        {
            // The second generation of chapter 41 stage 100 must dump identically, and stage 101
            // must dump differently.
            string first = Dump(Generate(41, 100));
            Assert.Equal(first, Dump(Generate(41, 100)));
            Assert.NotEqual(first, Dump(Generate(41, 101)));
        });
    }

    // Every board cell belongs to a real piece of the same shape or is blocking (within the chapter's blank limits); the field holds each piece (decoy too) once, in its shape, with a colour.
    [Fact]
    public void BoardAndFieldMatchThePieces()
    {
        Isolated.Run(() =>
        {
            // Totals over all chapters let the last assert prove that at least one blank and one
            // decoy were produced somewhere.
            int blanks = 0, decoys = 0;
            foreach (int id in ChapterList.GetChapterIdList())
                foreach (int stage in new[] { 1, 60, 100, ChapterList.GetChapter(id).AllStageCount })
                {
                    StageInfo s = Generate(id, stage);
                    string where = id + "/" + stage + " ";
                    var data = ChapterList.GetChapter(id).GetMapData(stage);
                    // Cells with value 13 are counted as blanks. They are allowed only from the
                    // segment's BlankBlockStage on, up to BlankBlockMaxCount; so with
                    // BlankBlockStage 60 and a max of 2, stage 1 allows none and stage 100 allows
                    // 2.
                    int stageBlanks = s.MapInfo.Count(kv => kv.Value == 13);
                    Assert.True(stageBlanks <= (stage >= data.BlankBlockStage ? data.BlankBlockMaxCount : 0), where + "blanks " + stageBlanks);
                    blanks += stageBlanks;
                    decoys += s.PieceInfo.ContainsKey(-2) ? 1 : 0;
                    Assert.Equal(s.PieceInfo.Count, s.PieceCount);
                    // A board cell is either a blank or an existing piece id other than -2, so the
                    // decoy appears in the field only.
                    Assert.All(s.MapInfo, kv => Assert.True(kv.Value == 13 || (kv.Value != -2 && s.PieceInfo.ContainsKey(kv.Value)), where + kv));

                    // Field cells holding 0 or -1 are skipped; every other value is taken as a
                    // piece id at that x,y.
                    var tray = new List<KeyValuePair<int, Cell>>();
                    for (int x = 0; x < s.PieceMapWidth; x++)
                        for (int y = 0; y < s.PieceMapHeight; y++)
                            if (s.PieceMapInfo[x, y] != 0 && s.PieceMapInfo[x, y] != -1)
                                tray.Add(new KeyValuePair<int, Cell>(s.PieceMapInfo[x, y], new Cell(x, y)));
                    Assert.All(tray, t => Assert.True(s.PieceInfo.ContainsKey(t.Key), where + t));

                    foreach (var piece in s.PieceInfo)
                    {
                        string shape = Shape(piece.Value);
                        Assert.True(s.BlockColors.ContainsKey(piece.Key), where + "colour of " + piece.Key);
                        // The location prefix makes a failure name the chapter and stage; a piece
                        // missing from the field makes Shape throw instead of mismatching.
                        Assert.Equal(where + shape, where + Shape(tray.Where(t => t.Key == piece.Key).Select(t => t.Value)));
                        if (piece.Key != -2)
                            Assert.Equal(where + shape, where + Shape(s.MapInfo.Where(kv => kv.Value == piece.Key).Select(kv => kv.Key)));
                    }
                }
            Assert.True(blanks > 0 && decoys > 0);
        });
    }

    // GetMapData walks the segments by their MaxStage and gives the last one past the end; the final stage counts all segments.
    [Fact]
    public void MapDataAcrossSegmentsAndPastTheEnd()
    {
        Isolated.Run(() =>
        {
            // An empty chapter has no segment even for stage 0.
            var chapter = new ChapterList.Chapter();
            Assert.Null(chapter.GetMapData(0));
            foreach (int max in new[] { 10, 15, 5 })
                chapter.MapData.Add(new ChapterList.ChapterMapData { MaxStage = max, ParentChapter = chapter });
            var seg = chapter.MapData;

            // Segment lengths 10, 15 and 5 give stages 0 to 9, 10 to 24 and 25 to 29; stage 30 and
            // anything beyond fall to the last segment.
            Assert.Same(seg[0], chapter.GetMapData(0));
            Assert.Same(seg[0], chapter.GetMapData(9));
            Assert.Same(seg[1], chapter.GetMapData(10));
            Assert.Same(seg[1], chapter.GetMapData(24));
            Assert.Same(seg[2], chapter.GetMapData(25));
            Assert.Same(seg[2], chapter.GetMapData(29));
            Assert.Same(seg[2], chapter.GetMapData(30));
            Assert.Same(seg[2], chapter.GetMapData(500));

            // The current segment is the first one, yet stage 30 is the final one, the sum 10 + 15
            // + 5.
            GameInfo.CurrentBaseData = seg[0];
            GameInfo.CurrentStageNum = 29;
            Assert.False(GameInfo.IsFinalStage);
            GameInfo.CurrentStageNum = 30;
            Assert.True(GameInfo.IsFinalStage);
        });
    }
}
