/*
 * Scatters random decoration prefabs along a Ferr2D path when it wakes. Awake walks the path's
 * vertices as world points, and multipleSpawn fills each pair of consecutive vertices with objects
 * spaced at random distances. spawn gives each object a random prefab, rotation and scale, parents
 * it here, and pushes larger objects further along z.
 */
using System;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    class ParalaxGOSpawner : MonoBehaviour, IMB_Awake
    {
        [SerializeField] Ferr2D_Path pathToSpawnOn;
        [SerializeField] GameObject[] objectPool;
        [SerializeField] float spawnScaleFrom = 1f;
        [SerializeField] float spawnScaleTo = 3f;
        /// <summary>
        /// Needs to be above zero: a zero step never shortens the remaining distance, so the spawn
        /// loop would not end.
        /// </summary>
        [SerializeField] float distanceMin = 2.5f;
        [SerializeField] float distanceMax = 20f;
        [SerializeField] float randomZoffsetTo = 2f;
        [SerializeField] Vector3 randomRotationFrom;
        [SerializeField] Vector3 randomRotationTo;
        public void Awake() {
            Vector2 curP = transform.position;
            bool first = true;
            // Only consecutive vertex pairs are filled; the first vertex only sets the start
            // point.
            foreach (var pos in pathToSpawnOn.pathVerts) {
                Vector2 endPoint = getWorldPosition(new Vector2(pos.x, pos.y));
                if(first)
                    first = false;
                else
                    multipleSpawn(curP, endPoint);
                curP = endPoint;
            }
        }

        /// <summary>
        /// The leftover piece shorter than the last drawn distance gets no object. For a 10-unit
        /// segment with draws 4, 3, then 5, objects go at 4 and 7, and the remaining 3 is less than
        /// 5, so the loop stops.
        /// </summary>
        void multipleSpawn(Vector2 currentPoint, Vector2 endPoint) {
            float dist = UnityEngine.Random.Range(distanceMin, distanceMax);
            // A new distance is drawn for every gap, including the first one from the segment's
            // start.
            while ((endPoint - currentPoint).magnitude > dist) {
                Vector2 temPos = getSpawnPosition(currentPoint, endPoint, dist);
                // getSpawnPosition returns an offset along the segment, so it is added to the
                // current point.
                temPos += currentPoint;
                spawn(temPos);
                currentPoint = temPos;
                dist = UnityEngine.Random.Range(distanceMin, distanceMax);
            }
        }

        void spawn(Vector2 pos) {
            GameObject spawn = Instantiate(objectPool[UnityEngine.Random.Range(0, objectPool.Length)], pos,
                Quaternion.Euler(
                    UnityEngine.Random.Range(randomRotationFrom.x, randomRotationTo.x),
                    UnityEngine.Random.Range(randomRotationFrom.y, randomRotationTo.y),
                    UnityEngine.Random.Range(randomRotationFrom.z, randomRotationTo.z)
                    ));
            spawn.transform.parent = transform;
            float temScale = UnityEngine.Random.Range(spawnScaleFrom, spawnScaleTo);
            // z is the spawner's z plus a scale-based offset plus a random extra between 0 and
            // randomZoffsetTo.
            spawn.transform.position = new Vector3(spawn.transform.position.x, spawn.transform.position.y, transform.position.z + calculateZOffset(temScale) +
                UnityEngine.Random.Range(0f, randomZoffsetTo));
            spawn.transform.localScale = new Vector3(temScale, temScale, temScale);
        }

        /// <summary>
        /// Maps spawnScaleFrom..spawnScaleTo onto 0..0.02; with 1..3 a scale of 2 gives 0.01. The
        /// two bounds must differ, since their difference is the divisor.
        /// </summary>
        float calculateZOffset(float scale) {
            return ((scale - spawnScaleFrom) * 0.02f / (spawnScaleTo - spawnScaleFrom));
        }

        Vector2 getSpawnPosition(Vector2 curP, Vector2 endP, float distance) {
            return (endP - curP).normalized * distance;
        }

        /// <summary>
        /// Adds only the spawner's position; its rotation and scale do not affect the vertex
        /// positions.
        /// </summary>
        Vector2 getWorldPosition(Vector2 pos) {
            return new Vector2(transform.position.x + pos.x, transform.position.y + pos.y);
        }
    }
}
