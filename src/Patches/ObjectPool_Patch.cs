/*
 * Postfix on the five-argument ObjectPool.Spawn overload, chosen by the explicit type array; every
 * object that overload returns is passed to ArtificeStat.ScaleSawtoothCircletRange, whatever
 * prefab it came from.
 */
using BonfireSilksong.Leveling;
using HarmonyLib;
using UnityEngine;

namespace BonfireSilksong.Patches
{
    internal class ObjectPool_Patch
    {
        [HarmonyPatch(typeof(ObjectPool), nameof(ObjectPool.Spawn), new System.Type[]
        {
            typeof(GameObject), typeof(Transform), typeof(Vector3),
            typeof(Quaternion), typeof(bool)
        })]
        private class ObjectPool_Spawn
        {
            private static void Postfix(GameObject __result)
            {
                ArtificeStat.ScaleSawtoothCircletRange(__result);
            }
        }
    }
}
