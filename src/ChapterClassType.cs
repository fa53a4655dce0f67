/// <summary>
/// Chapter classes. The values are also the page, tab and background index of the class, in
/// page order: Basic, Difficult, Expert, Challenge.
/// </summary>
public enum ChapterClassType
{
    None = -1,
    Basic = 0,
    Difficult = 1,
    Expert = 2,
    Challenge = 3,
}
