/*
 * Assigns RendererToChange a random sprite from Icons; the integer Random.Range excludes its
 * maximum, keeping the index in range.
 */
using System.Collections.Generic;
using UnityEngine;

public class IconChanger : MonoBehaviour
{
    public SpriteRenderer RendererToChange;
    public List<Sprite> Icons;
    
    public void ChangeIcon()
    {
        Sprite newIcon = Icons[Random.Range(0, Icons.Count)];
        RendererToChange.sprite = newIcon;
    }
}
