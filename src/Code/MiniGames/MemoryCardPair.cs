/*
 * Serializable value holding two cards that belong together, so a pair can be set in the inspector
 * or built in code; the parameterless constructor leaves both parts null.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.MiniGames {
    [Serializable]
    public sealed class MemoryCardPair {
        [SerializeField, NotNull] private MemoryCard _firstPart;
        [SerializeField, NotNull] private MemoryCard _secondPart;

        public MemoryCard firstPart => _firstPart;
        public MemoryCard secondPart => _secondPart;

        public MemoryCardPair() {}
        public MemoryCardPair(MemoryCard firstPart, MemoryCard secondPart) {
            _firstPart = firstPart;
            _secondPart = secondPart;
        }
    }
}
