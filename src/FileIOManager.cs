using UnityEngine;

/// <summary>
/// Reads the game's data files shipped under Resources/GameData.
/// </summary>
public static class FileIOManager
{
    /// <summary>
    /// Text of GameData/fileName. Resources paths carry no extension, so the extension only
    /// documents the file type (always ".json" here).
    /// </summary>
    public static string ReadTextFile(string fileName, string extension)
    {
        TextAsset asset = Resources.Load<TextAsset>(GlobalDefine.ContentsPath + fileName);
        if (asset == null)
        {
            Debug.LogError("Data file not found : " + GlobalDefine.ContentsPath + fileName + extension);
            return null;
        }

        return asset.text;
    }
}
