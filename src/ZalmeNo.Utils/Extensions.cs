/*
 * ForEach runs the action on each item in order, at once; SetA returns the colour with only its
 * alpha replaced.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZalmeNo.Utils
{
    public static class Extensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }

        public static Color SetA(this Color color, float alpha) => new Color(color.r, color.g, color.b, alpha);
    }
}
