/*
 * Helpers for Unity layer numbers and 32-bit layer masks: named layer indices, builders that set
 * one bit per layer, add and remove helpers that change a mask by reference, and extension checks
 * on LayerMask. Each layer n maps to bit 1 << n, so layers 8 and 12 give 256 | 4096 = 4352.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public static class Layers
{
    public const int Default = 0;
    public const int TransparentFX = 1;
    public const int IgnoreRaycast = 2;
    public const int Water = 4;
    public const int UI = 5;
    public const int Moon = 8;
    public const int Gravity = 9;
    public const int Planet = 12;
    public const int Wall = 13;
    public const int Moonshard = 15;
    public const int Collectable = 20;
    public const int Touch = 25;
    public const int Background = 30;
    public const int Example = 0;

    public static int GetMultipleLayers(params int[] layers)
    {
        int mask = 0;

        for (int i = 0; i < layers.Length; i++)
        {
            // Masking with 0x1F keeps the shift in 0 to 31; C# applies the same masking to int
            // shift counts, so the methods without it behave alike.
            mask |= 1 << (layers[i] & 0x1F);
        }

        return mask;
    }

    public static LayerMask ToLayerMask(params int[] layers)
    {
        LayerMask mask = 0;

        for (int i = 0; i < layers.Length; i++)
        {
            mask.value |= 1 << (layers[i] & 0x1F);
        }

        return mask;
    }

    public static LayerMask ToLayerMask(int layer)
    {
        // Relies on LayerMask's implicit conversion from int.
        return 1 << layer;
    }

    public static void AddLayerToMask(ref LayerMask mask, params int[] layers)
    {
        for (int i = 0; i < layers.Length; i++)
        {
            mask.value |= 1 << (layers[i] & 0x1F);
        }
    }

    public static void AddLayerToMask(ref LayerMask mask, int layer)
    {
        mask.value |= 1 << (layer & 0x1F);
    }

    public static void RemoveLayerFromMask(ref LayerMask mask, params int[] layers)
    {
        for (int i = 0; i < layers.Length; i++)
        {
            // Clears the layer's bit and leaves all others: removing 8 from 4352 leaves 4096.
            mask.value &= ~(1 << (layers[i] & 0x1F));
        }
    }

    public static void RemoveLayerFromMask(ref LayerMask mask, int layer)
    {
        mask.value &= ~(1 << (layer & 0x1F));
    }

    public static bool ContainsNothing(this LayerMask mask)
    {
        return mask.value == 0;
    }

    public static bool Contains(this LayerMask mask, int layer)
    {
        return (mask.value & (1 << layer)) != 0;
    }

    /// <summary>
    /// An empty layer list returns false here, while ContainsAll returns true for it.
    /// </summary>
    public static bool ContainsAny(this LayerMask mask, params int[] layers)
    {
        for (int i = 0; i < layers.Length; i++)
        {
            if ((mask.value & (1 << layers[i])) != 0)
            {
                return true;
            }
        }

        return false;
    }

    public static bool ContainsAll(this LayerMask mask, params int[] layers)
    {
        for (int i = 0; i < layers.Length; i++)
        {
            if ((mask.value & (1 << layers[i])) == 0)
            {
                return false;
            }
        }

        return true;
    }

    public static bool ContainsOnly(this LayerMask mask, int layer)
    {
        // XOR is zero only when the mask holds exactly this one bit: for layer 8, a mask of 256
        // gives true and 4352 gives false.
        return (mask.value ^ (1 << (layer & 0x1F))) == 0;
    }

    public static bool ContainsOnly(this LayerMask mask, params int[] layers)
    {
        int arrayMask = 0;

        for (int i = 0; i < layers.Length; i++)
        {
            arrayMask |= 1 << (layers[i] & 0x1F);
        }

        // True only for an exact match of bits, so an empty list matches only an empty mask;
        // duplicates in the list change nothing.
        return (arrayMask ^ mask.value) == 0;
    }

    public static string[] ValueToNames(this LayerMask mask)
    {
        List<string> names = new List<string>();

        for (int i = 0; i < 32; i++)
        {
            // Tests bit i and adds the layer's name from the project settings; a mask with no bits
            // yields the single entry Nothing.
            if (mask.ContainsAny(i))
            {
                names.Add(LayerMask.LayerToName(i));
            }
        }

        if (names.Count == 0)
        {
            names.Add("Nothing");
        }

        return names.ToArray();
    }
}
