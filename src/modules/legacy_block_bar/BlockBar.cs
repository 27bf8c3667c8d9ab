// The game's block bar: a row of blocks, of which the first activeActions are filled (the last one partly); a
// click on a block publishes its number, from 1.
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.modules.legacy_block_bar {
  public class BlockBar : MonoBehaviour {
    [SerializeField] Image _block;
    [SerializeField] Transform _blocksParent;
    readonly List<Image> blocks = new List<Image>();
    uint _maxActions;
    float _activeActions;
    readonly Subject<int> _click = new Subject<int>();
    public IObservable<int> click => _click;

    /// <summary>
    /// Growing the value creates new blocks under _blocksParent, or under this transform if it is
    /// unset. Shrinking only hides the extra blocks and never destroys them, so a later increase
    /// reuses them.
    /// </summary>
    public uint maxActions {
      get => _maxActions;
      set {
        _maxActions = value;
        var parent = _blocksParent ? _blocksParent : transform;
        while (blocks.Count < value) {
          var block = Instantiate(_block, parent);
          // The number is taken before Add, so the first block pushes 1. Each closure keeps its
          // own copy.
          var number = blocks.Count + 1;
          block.gameObject.EnsureComponent<UIClickForwarder>().onClick.subscribe(block.gameObject, _ => _click.push(number));
          blocks.Add(block);
        }
        for (var i = 0; i < blocks.Count; i++) blocks[i].gameObject.SetActive(i < value);
        refresh();
      }
    }

    public float activeActions {
      get => _activeActions;
      set { _activeActions = value; refresh(); }
    }

    void refresh() {
      // Each block's fill is activeActions minus its index, clamped to 0..1. With 2.5, blocks 0
      // and 1 are full, block 2 is half full and the rest are empty.
      for (var i = 0; i < blocks.Count; i++) blocks[i].fillAmount = Mathf.Clamp01(_activeActions - i);
    }
  }
}
