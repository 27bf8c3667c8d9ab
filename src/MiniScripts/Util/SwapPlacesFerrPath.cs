/*
 * Reverses the vertex order of the Ferr2D_Path on this object when SwapCordinates is called from
 * its inspector button.
 */
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    [RequireComponent(typeof(Ferr2D_Path))]
    class SwapPlacesFerrPath : MonoBehaviour
    {
        private Ferr2D_Path _fPath;
        private List<Vector2> _savedPath;
        [Inspect]
        public void SwapCordinates()
        {
            _fPath = gameObject.GetComponent<Ferr2D_Path>();

            // The vertices are copied first, because writing into the list in place would
            // overwrite ones not yet read.
            _savedPath = new List<Vector2>(){};
            foreach (var kord in _fPath.pathVerts)
            {
                _savedPath.Add(kord);
            }

            // The first saved vertex goes to the last index and so on, so [A, B, C] becomes [C, B,
            // A].
            var i = _fPath.pathVerts.Count;
            foreach (var kordinate in _savedPath)
            {
                i--;
                _fPath.pathVerts[i] = kordinate;
            }
        }
    }
}
