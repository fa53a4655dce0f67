/*
 * Names the block colors and two special cell kinds, and loads each value's sprite from Resources.
 */
using UnityEngine;

public static class BlockColor
{
	public enum BlockColorEnum
	{
		None,
		Color_01,
		Color_02,
		Color_03,
		Color_04,
		Color_05,
		Color_06,
		Color_07,
		Color_08,
		Color_09,
		Color_10,
		Color_11,
		Color_12,
		ColorEnumMax,
		/// <summary>
		/// Blank_Block shares ColorEnumMax's value of 13, one past Color_12, and Disable_Block
		/// follows as 14.
		/// </summary>
		Blank_Block = ColorEnumMax,//빈칸용
		Disable_Block,//스테이지 배치불가 구간용
	}

	public static Sprite GetColorSprite(BlockColorEnum color)
	{
		// The path uses the enum's numeric value, so Color_03 loads BlockImgs/3.
		return Resources.Load<Sprite>("BlockImgs/" + (int)color);
    }
}
