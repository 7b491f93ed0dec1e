/*
 * Creates a plain instance of a prefab at the hero or at a target, copying that object's position
 * and rotation. It sets the instance's x and y scale and schedules its destruction after
 * destroyTimer seconds, three by default. Unlike the pooled spawners, it uses Instantiate and
 * Destroy directly.
 */
using UnityEngine;

namespace BonfireSilksong.Leveling
{
    public static class SpawnPrefab
    {
        public static void SpawnHero(GameObject prefab, float destroyTimer = 3f, float transformScaleX = 1.0f, float transformScaleY = 1.0f)
        {
            var heroController = HeroController.instance;
            var pos = heroController.transform.position;
            var rot = heroController.transform.rotation;

            GameObject spawnedPrefab = Object.Instantiate(prefab, pos, rot);
            spawnedPrefab.transform.SetScaleX(transformScaleX);
            spawnedPrefab.transform.SetScaleY(transformScaleY);
            Object.Destroy(spawnedPrefab, destroyTimer);
        }

        /// <summary>
        /// target must not be null, since its transform is read straight away.
        /// </summary>
        public static void Spawn(GameObject target, GameObject prefab, float destroyTimer = 3f, float transformScaleX = 1.0f, float transformScaleY = 1.0f)
        {
            var targetPos = target.transform.position;
            var targetRot = target.transform.rotation;

            GameObject spawnedPrefab = Object.Instantiate(prefab, targetPos, targetRot);
            spawnedPrefab.transform.SetScaleX(transformScaleX);
                spawnedPrefab.transform.SetScaleY(transformScaleY);
                Object.Destroy(spawnedPrefab, destroyTimer);
        }
    }
}
