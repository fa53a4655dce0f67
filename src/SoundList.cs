/// <summary>
/// The game's sounds. A clip is loaded from Resources/Sound/ by the member name.
/// </summary>
public enum SoundList
{
    Sound_BGM_MainScene_01,
    Sound_BGM_MainScene_02,
    Sound_Effect_BlockOn,
    Sound_Effect_BlockOff,
    Sound_Effect_Clear,
    Sound_Effect_Bonus,
    Sound_Effect_Finish,
    Sound_Effect_Item,
}
