using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// Page files and images: the export record (PutOut/Item&lt;id&gt;.txt) and the recognition
/// (Item&lt;id&gt;/Item&lt;id&gt;.json) under the persistent data path, quarter turns of a sprite,
/// and the item lists.
/// </summary>
public sealed class FileManager
{
    static FileManager _instance;

    FileManager()
    {
    }

    public static FileManager Instance()
    {
        if (_instance == null)
        {
            _instance = new FileManager();
        }
        return _instance;
    }

    /// <summary>
    /// A new sprite whose pixels are turned a quarter to the right or left; the rect's width and
    /// height are swapped to match.
    /// </summary>
    public Sprite SpriteRotate(Sprite sprite, RectTransform rect, bool toRight)
    {
        Texture2D source = sprite.texture;
        int width = source.width;
        int height = source.height;
        Color[] pixels = source.GetPixels();
        Color[] turned = new Color[pixels.Length];
        // Rows count from the bottom: turning right sends (x, y) to (y, width - 1 - x), turning
        // left to (height - 1 - y, x), in a texture height wide and width high.
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                int newX = toRight ? y : height - 1 - y;
                int newY = toRight ? width - 1 - x : x;
                turned[newY * height + newX] = pixels[y * width + x];
            }
        }
        Texture2D texture = new Texture2D(height, width);
        texture.SetPixels(turned);
        texture.Apply();
        rect.sizeDelta = new Vector2(rect.sizeDelta.y, rect.sizeDelta.x);
        return Sprite.Create(texture, new Rect(0f, 0f, height, width), new Vector2(0.5f, 0.5f));
    }

    public List<string> RemoveItem(List<string> list, string name)
    {
        List<string> rest = new List<string>(list);
        rest.Remove(name);
        return rest;
    }

    /// <summary>
    /// The page's export record, which AllPutOut reads back.
    /// </summary>
    public void WriteOCRDataToFile(int id, byte[] record)
    {
        string folder = Application.persistentDataPath + "/PutOut";
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(folder + "/Item" + id + ".txt", record);
    }

    /// <summary>
    /// The page's recognition as JSON, its pictures as Base64 PNG.
    /// </summary>
    public void WriteOCRDataToFile(int id, Result result)
    {
        string folder = Application.persistentDataPath + "/Item" + id;
        Directory.CreateDirectory(folder);
        JsonData data = new JsonData();
        data["text"] = result.text;
        data["imageDetail"] = result.imageDetail;
        data["PicRealIndex"] = Numbers(result.PicRealIndex);
        data["PicRealPos_X"] = Numbers(result.PicRealPos_X);
        JsonData textures = new JsonData();
        textures.SetJsonType(JsonType.Array);
        foreach (Texture2D texture in result.textures ?? new Texture2D[0])
        {
            textures.Add(System.Convert.ToBase64String(texture.EncodeToPNG()));
        }
        data["textures"] = textures;
        File.WriteAllText(folder + "/Item" + id + ".json", data.ToJson());
    }

    private JsonData Numbers(int[] values)
    {
        JsonData array = new JsonData();
        array.SetJsonType(JsonType.Array);
        foreach (int value in values ?? new int[0])
        {
            array.Add(value);
        }
        return array;
    }
}
