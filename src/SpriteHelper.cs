/*
 * Named sprite sequences kept in a static registry, so other code can fetch a group's first or
 * last sprite or play it frame by frame on an Image by name alone. Each instance registers in
 * Start, so lookups made before then find nothing; the static methods do nothing or return null
 * when the name is unknown. Playback runs as a coroutine on the helper, not on the Image's object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class SpriteHelper : MonoBehaviour
{
    public string SpriteGroupName;
    public Sprite[] Sprites;
    public float PlayFrameInterval = .3f;

    protected static Dictionary<string, SpriteHelper> spriteHelpers = new Dictionary<string, SpriteHelper>();

    void Start()
    {
        // The first registration wins. An empty or repeated name keeps this instance out of the
        // map; OnDestroy removes the entry, so a reloaded scene's helper registers again.
        if (SpriteGroupName == string.Empty || spriteHelpers.ContainsKey(SpriteGroupName))
        {
            Debug.LogWarning("SpriteHelper SpriteGroupName is null or repeat!");
            return;
        }

        spriteHelpers.Add(SpriteGroupName, this);
    }

    void OnDestroy()
    {
        // Checking for this instance keeps a rejected duplicate of the same name from removing the
        // registered one.
        if (spriteHelpers.ContainsValue(this))
            spriteHelpers.Remove(SpriteGroupName);
    }

    public static void FindSpriteHelper(string spriteHelperName, Action<SpriteHelper> next)
    {
        if (!spriteHelpers.ContainsKey(spriteHelperName))
        {
            return;
        }
        SpriteHelper spriteHelper = spriteHelpers[spriteHelperName];
        next(spriteHelper);
    }

    public Sprite GetFristSprite()
    {
        // An empty array yields null rather than an index error.
        if(Sprites.Length == 0)
        {
            return null;
        }
        return Sprites[0];
    }

    public static Sprite GetFristSprite(string spriteHelperName)
    {
        Sprite result = null;
        FindSpriteHelper(spriteHelperName, spriteHelper => {
            result = spriteHelper.GetFristSprite();
        });

        return result;
    }

    public Sprite GetLastSprite()
    {
        if (Sprites.Length == 0)
        {
            return null;
        }
        return Sprites[Sprites.Length-1];
    }

    public static Sprite GetLastSprite(string spriteHelperName)
    {
        Sprite result = null;
        FindSpriteHelper(spriteHelperName, spriteHelper => {
            result = spriteHelper.GetLastSprite();
        });

        return result;
    }

    public void Play(Image image)
    {
        StartCoroutine(Playing(image));
    }
    public static void Play(string spriteHelperName, Image image)
    {
        FindSpriteHelper(spriteHelperName, spriteHelper => {
            spriteHelper.Play(image);
        });
    }

    /// <summary>
    /// Each frame is held for PlayFrameInterval, including the last, which stays shown; 4 sprites
    /// at 0.3 s take about 1.2 s.
    /// </summary>
    IEnumerator Playing(Image image)
    {
        foreach(var sprite in Sprites)
        {
            image.sprite = sprite;
            yield return new WaitForSeconds(PlayFrameInterval);
        }
    }
}
