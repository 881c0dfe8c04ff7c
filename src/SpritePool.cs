using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hands out copies of one prefab, made with Instantiate only when no returned copy is free.
/// </summary>
public class SpritePool : MonoBehaviour
{
    public BaseEntity prefab;
    public Sprite[] sprites;

    private List<BaseEntity> copies = new List<BaseEntity>();

    public BaseEntity GetFromPool(Vector3 position, Transform parent)
    {
        BaseEntity item = null;
        for (int i = 0; i < copies.Count && item == null; i++)
        {
            // A copy that is switched off is free.
            if (!copies[i].gameObject.activeSelf)
            {
                item = copies[i];
            }
        }

        if (item == null)
        {
            item = Instantiate(prefab) as BaseEntity;
            copies.Add(item);
        }

        item.transform.parent = parent;
        item.transform.position = position;
        item.gameObject.SetActive(true);
        return item;
    }

    public BaseEntity GetFromPool(Vector3 position, int spriteIndex, Transform parent)
    {
        BaseEntity item = GetFromPool(position, parent);
        item.renderer.sprite = sprites[spriteIndex];
        return item;
    }

    public void ReturnToPool(BaseEntity item)
    {
        item.gameObject.SetActive(false);
        item.transform.parent = transform;
    }

    public void ReturnAllToPool()
    {
        for (int i = 0; i < copies.Count; i++)
        {
            ReturnToPool(copies[i]);
        }
    }
}
