/*
 * Shared constants and small helpers: tags and cell sizes used by the block classes, grid
 * direction steps, UI colours and sizes, and identifiers. The Public_ properties read and write
 * settings as text through Net_ST.I, so they are not constants. Two LerpValue overloads map a
 * value from one range to another.
 */
using UnityEngine;

public static class GlobalDefine
{
    // Data 관련 상수
    public static readonly string ContentsPath                  = "GameData/";

    // Device 관련 상수
    public static readonly int ScreenWidth                      = 720;
    public static readonly int ScreenHeight                     = 1280;
    public static readonly float InchToCm                       = 2.54f;
    /// <summary>
    /// A drag threshold in centimetres, with InchToCm as the inch-to-centimetre factor.
    /// </summary>
    public static readonly float DragThresholdCM                = 0.50f;

    // Data 관련 상수
    public static readonly string PlayerInfoDataVer             = "1";
    public static readonly string StageInfoDataVer              = "1";
    public static readonly string AchiDataVer                   = "1";


    // Block 관련 상수
    public static readonly string BlockTag                      = "Block";
    public static readonly string MovedBlockTag                 = "MovedBlock";
    public static readonly string MapTag                        = "Map";
    public static readonly string HintBlockTag                  = "HintBlock";
    public static readonly string FieldBlockTag                 = "FieldBlock";
    /// <summary>
    /// Local units per grid cell: normal, hint and map blocks use 78, field blocks 40.
    /// </summary>
    public static readonly float NormalBlockSize                = 78.0f;
    public static readonly float FieldBlockSize                 = 40.0f;

    public enum Direction
    {
        /// <summary>
        /// This means the cell itself, with no offset.
        /// </summary>
        This,
        Up,
        Down,
        Left,
        Right
    }
    /// <summary>
    /// Up decreases y and Down increases it, so rows count downward: (3,4) moved Up becomes (3,3).
    /// This and any unlisted value leave both coordinates unchanged.
    /// </summary>
    public static void MakePosToDirection(ref int xPos, ref int yPos, Direction direct)
    {
        switch (direct)
        {
            case Direction.This:
                break;
            case Direction.Up:
                yPos = yPos - 1;
                break;
            case Direction.Down:
                yPos = yPos + 1;
                break;
            case Direction.Left:
                xPos = xPos - 1;
                break;
            case Direction.Right:
                xPos = xPos + 1;
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Returns the directions at right angles to the target; This yields all four.
    /// </summary>
    public static Direction[] GetNearDirectionValue(Direction target)
    {
        switch (target)
        {
            case Direction.This:
                return new Direction[4] { Direction.Up, Direction.Down, Direction.Left, Direction.Right };
            case Direction.Up:
            case Direction.Down:
                return new Direction[2] { Direction.Left, Direction.Right };
            case Direction.Left:
            case Direction.Right:
                return new Direction[2] { Direction.Up, Direction.Down };
        }

        // A value with no matching case gives an empty array.
        return new Direction[0];
    }

    // UI 관련 상수
    public static readonly Color Ranking_Me                     = new Color(210.0f/255.0f, 130.0f/255.0f, 9.0f/255.0f, 1.0f);
    public static readonly Color Ranking_Other                  = new Color(104.0f/255.0f, 65.0f/255.0f, 6.0f/255.0f, 1.0f);
    public static readonly Color ChapterColor_Cleared           = Color.white;
    public static readonly Color ChapterColor_Opened            = Color.white;
    public static readonly Color ChapterColor_Locked            = Color.white;
    public static readonly Color PageDot_Active                 = Color.yellow;
    public static readonly Color PageDot_Deactive               = Color.white;
    public static readonly int ChapterTab_EnableTextSize        = 54;
    public static readonly float ChapterTap_EnableSize          = 250.0f;
    public static readonly Color ChapterTab_EnableColor         = new Color(1.0f, 207f / 255f, 10.0f / 255.0f);
    public static readonly int ChapterTab_DisableTextSize       = 40;
    public static readonly float ChapterTab_DisableSize         = 65.0f;
    public static readonly Color ChapterTab_DisableColor        = new Color(0.627451f, 0.627451f, 0.627451f);

    // 데이터 버젼
    public static readonly int DataVersionCurrent               = 2;
    // 룰렛 관련 상수
    public static readonly int RouletteMaxValue                 = 30;


    // Stage
    public static readonly string[] StageClearTexts_Star1   = new string[] { "NOT BAD", "CLEAR" };
    public static readonly string[] StageClearTexts_StarOther = new string[] { "COOL", "GREAT", "PERFECT", "GOOD", "NICE", "TERRIFIC", "WONDERFUL", "EXCELLENT", "AWESOME" };
    public static readonly string StageAllClearText         = "CONGRATULATION";

    // Achievements
    public static readonly string Achi_StageClear_100       = "achievement_stage_cleared__100";
    public static readonly string Achi_StageClear_1000      = "achievement_stage_cleared__1000";
    public static readonly string Achi_StageClear_2000      = "achievement_stage_cleared__2000";
    public static readonly string Achi_StageClear_3000      = "achievement_stage_cleared__3000";
    public static readonly string Achi_StageClear_5000      = "achievement_stage_cleared__5000";

    // LeaderBoard
    public static readonly string LeaderBoard_Google        = "leaderboard_player_score";

    // InApp Product List
    public static readonly string InApp_Item_Sku_0          = "blockpuzzle_item_1100";
    public static readonly string InApp_Item_Sku_1          = "blockpuzzle_item_5500";
    public static readonly string InApp_Item_Sku_2          = "blockpuzzle_item_11000";

    /// <summary>
    /// Each getter passes its key and a default text to LOADTEXT and parses the result, so text
    /// that is not a number makes int.Parse throw FormatException.
    /// </summary>
    public static int Public_Ad_Round
    {
        get
        {
            return int.Parse(Net_ST.I.LOADTEXT("Public_Ad_Round", "3"));
        }
        set
        {
            Net_ST.I.SAVETEXT("Public_Ad_Round", value.ToString());
        }
    }
    public static int Public_Ad_Second
    {
        get
        {
            return int.Parse(Net_ST.I.LOADTEXT("Public_Ad_Second", "120"));
        }
        set
        {
            Net_ST.I.SAVETEXT("Public_Ad_Second", value.ToString());
        }
    }
    public static int Public_Push_Reward
    {
        get
        {
            return int.Parse(Net_ST.I.LOADTEXT("Public_Push_Reward", "100"));
        }
        set
        {
            Net_ST.I.SAVETEXT("Public_Push_Reward", value.ToString());
        }
    }
    public static bool Public_Is_Daily_Push_Send
    {
        get
        {
            // Only the exact text "on" reads as true; the setter writes "on" or "off".
            return Net_ST.I.LOADTEXT("Public_Is_Daily_Push_Send", "off") == "on" ? true : false;
        }
        set
        {
            Net_ST.I.SAVETEXT("Public_Is_Daily_Push_Send", value == true ? "on" : "off");
        }
    }

    /// <summary>
    /// Matching is exact and case-sensitive; any other string, null included, gives None.
    /// </summary>
    public static ChapterClassType StringToChapterClass(string _class)
    {
        switch (_class)
        {
            case "Class_Basic"      : return ChapterClassType.Basic;
            case "Class_Expert"     : return ChapterClassType.Expert;
            case "Class_Difficult"  : return ChapterClassType.Difficult;
            case "Class_Challenge"  : return ChapterClassType.Challenge;
        }
        return ChapterClassType.None;
    }
    /// <summary>
    /// Linear remap: LerpValue(5, 0, 10, 100, 200) gives a ratio of 0.5 and so 150. The cast
    /// truncates, so a ratio of 1/3 over a span of 100 gives 33. valueMin and valueMax must differ,
    /// or the ratio is not finite.
    /// </summary>
    public static int LerpValue(int targetValue, int valueMin, int valueMax, int targetMin, int targetMax)
    {
        float tempValue = (float)(targetValue - valueMin) / (float)(valueMax - valueMin);
        return (int)((targetMax - targetMin) * tempValue) + targetMin;
    }
    /// <summary>
    /// Same mapping without truncation; inputs outside the source range extrapolate past the target
    /// range.
    /// </summary>
    public static float LerpValue(float targetValue, float valueMin, float valueMax, float targetMin, float targetMax)
    {
        float tempValue = (targetValue - valueMin) / (valueMax - valueMin);
        return (targetMax - targetMin) * tempValue + targetMin;
    }
}
