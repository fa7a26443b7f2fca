/*
 * Hands out sprites from SpriteAtlas assets. Each atlas is loaded from Resources under "Atlas/"
 * the first time its type is requested, then kept in a map and reused.
 */
using UnityEngine;
using UnityEngine.U2D;

public class UIAtlasManager : Singleton<UIAtlasManager>
{
    private string atlasResourcePath = "Atlas/";
    private Map<UIAtlasType, SpriteAtlas> spriteAtlasList = new Map<UIAtlasType, SpriteAtlas>();
    public Sprite GetSprite(UIAtlasType uiAtlas, string spriteName)
    {
        if (!spriteAtlasList.ContainsKey(uiAtlas))
        {
            // For example, UIAtlas_Building loads "Atlas/atlas_building" once; later calls skip
            // Resources.Load and read from the map.
            spriteAtlasList.Add(uiAtlas, Resources.Load<SpriteAtlas>(atlasResourcePath + GetAtlasName(uiAtlas)));
        }
        return spriteAtlasList[uiAtlas].GetSprite(spriteName);
    }

    private string GetAtlasName(UIAtlasType uiAtlas)
    {
        // Only UIAtlas_Building has a file name; every other type falls through to the else
        // branch.
        if (uiAtlas == UIAtlasType.UIAtlas_Building)
        {
            return "atlas_building";
        }
        else
        {
            return "";
        }
    }
}
