/*
 * Asset that describes a block type. It keeps its serialized fields private and exposes them
 * read-only: a UI sprite, a base block, a mine duration and two uint values that default to 1.
 */
using com.beltelor.LORVARELLib.Data;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Blocks {
  [CreateAssetMenu(menuName = "Minecraft/Block Type")]
  public class BlockType : ScriptableObject {

    [SerializeField, NotNull] Sprite _UIRepresentation;
    public Sprite UIRepresentation => _UIRepresentation;

    [SerializeField, NotNull]
    Block _baseBlock;
    public Block baseBlock => _baseBlock;
    
    [SerializeField]
    Duration _blockMineTime;
    public Duration blockMineTime => _blockMineTime;
    
    [SerializeField] uint _costToPlace = 1;
    public uint costToPlace => _costToPlace;
     
    [SerializeField] uint _singleMineValue = 1;
    public uint singleMineValue => _singleMineValue;
  }
}
