using UnityEngine;
using com.tinylabproductions.TLPLib.Components.Interfaces;
using com.tinylabproductions.TLPLib.Functional;

namespace Assets.Code.Utils
{
  public class ToggleRepeatedlyWhileEnabled : ToggleRepeatedlyBase, IMB_OnEnable, IMB_OnDisable
  {
    Option<Coroutine> coroutine;

    public void OnEnable()
    {
      if (coroutine.isNone)
        coroutine = F.opt(StartCoroutine(run()));
    }

    public void OnDisable()
    {
      foreach (var c in coroutine) StopCoroutine(c);
      coroutine = Option<Coroutine>.None;
    }
  }
}
