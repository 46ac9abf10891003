/*
 * Lists six value kinds: integer, string, float, double, Unity object and color.
 */
using System;
using UnityEngine;

namespace UnityEngine.Tilemaps
{
    [Serializable]
    internal enum GridInformationType
    {
        Integer,
        String,
        Float,
        Double,
        UnityObject,
        Color
    }
}
