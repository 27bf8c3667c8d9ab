/*
 * Declares a serializable scene reference typed to MatchShapesScreenBinding, so a scene holding
 * that component can be assigned in the inspector.
 */
using System;
using com.beltelor.LORVARELLib.Data;

namespace Assets.Code.MiniGames
{
    [Serializable]
    public class MatchShapesGameSceneRef : RuntimeSceneRefWithComponent<MatchShapesScreenBinding> {}
}
