using UnityEngine;

/// <summary>
/// The board's block controller. BlockType names the special values of a board cell in
/// StageInfo.MapInfo (other values are piece ids).
/// </summary>
public class BlockController_Map : BlockController
{
    public enum BlockType
    {
        /// <summary>
        /// A blocking cell: MapCreator writes 13 for it and no piece covers it.
        /// </summary>
        Bomb = 13,
    }
}
