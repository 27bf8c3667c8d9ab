/*
 * Holds the coin dialog's close button and its offer buttons. The serialized list is exposed as an
 * immutable list that is built lazily.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine.Serialization;

namespace Assets.Code.Currency {
  public class BuyCoinsDialogBinding : UnityEngine.MonoBehaviour {
    public UIClickForwarder closeButton;
    [FormerlySerializedAs("buyCoinsButtons")]
    [UnityEngine.SerializeField] List<BuyCoinsButton> _buyCoinsButtons;
    public ImmutableList<BuyCoinsButton> buyCoinsButtons => buyCoinsButtonsL.strict;
    readonly LazyVal<ImmutableList<BuyCoinsButton>> buyCoinsButtonsL;

    BuyCoinsDialogBinding() {
      // The copy is deferred to first access because Unity fills the serialized list only after
      // the constructor has run.
      buyCoinsButtonsL = F.lazy(() => _buyCoinsButtons.ToImmutableList());
    }
  }
}
