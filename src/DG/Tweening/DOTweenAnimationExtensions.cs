using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;
#pragma warning disable 1591
namespace DG.Tweening
{
    /// <summary>
    /// Methods that extend DOTweenAnimation and DOTweenVisualManager
    /// </summary>
    public static class DOTweenAnimationExtensions
    {
        /// <summary>Returns TRUE if the given type IS or inherits from the given type</summary>
        public static bool IsSameOrSubclassOf(this Type t, Type tBase)
        {
            // IsSubclassOf is false for the type itself, so equality is checked separately.
            // Implemented interfaces do not count.
            return t.IsSubclassOf(tBase) || t == tBase;
        }
    }
}
