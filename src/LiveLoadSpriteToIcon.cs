/*
 * Sets a UI Image's sprite from a Resources prefab that carries a SpriteRenderer; the GameObject
 * overload forwards to the Image overload.
 */
using UnityEngine;
using UnityEngine.UI;

public class LiveLoadSpriteToIcon
{


    //载入图片
    private static Sprite loadSprite(string spritePath)
    {   //场景UILoadingIcon的Icon图片下为Sepr_Stage
        GameObject spritePrefab = Resources.Load(spritePath) as GameObject;
        // This line throws if the path names no such prefab or the prefab has no SpriteRenderer.
        return spritePrefab.GetComponent<SpriteRenderer>().sprite;
    }

    //设置图片
    public static void SetImage(GameObject go, string spritePath)
    {
        Image img = go.GetComponent<Image>();
        // A GameObject without an Image is skipped silently.
        if (img)
        {   //设置图片
            SetImage(img, spritePath);
        }
    }

    //设置图片
    public static void SetImage(Image image, string spritePath)
    {   //设置图片
        image.sprite = loadSprite(spritePath);
    }

}
