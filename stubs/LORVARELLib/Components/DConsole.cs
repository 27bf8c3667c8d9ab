// Stand-in for the maker's library (com.beltelor.LORVARELLib.Components.DebugConsole): the debug console's command registry.
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Data.typeclasses;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELLib.Components.DebugConsole {
  public class DConsole {
    public delegate void OnShow(DConsole console);
    public static readonly DConsole instance = new DConsole();

    public readonly struct Command {
      public readonly string group, name;
      public readonly Fn<object> run;
      public Command(string group, string name, Fn<object> run) { this.group = group; this.name = name; this.run = run; }
      public override string ToString() => $"{group}/{name}";
    }

    // Everyone who registers commands when the console opens.
    public event OnShow onShow;
    public readonly List<Command> commands = new List<Command>();

    // Opening the console asks every listener to register its commands afresh.
    public void show() {
      commands.Clear();
      onShow?.Invoke(this);
    }

    public DConsoleRegistrar registrarFor(string group) => new DConsoleRegistrar(this, group);
  }

  public class DConsoleRegistrar {
    readonly DConsole console;
    readonly string group;
    public DConsoleRegistrar(DConsole console, string group) { this.console = console; this.group = group; }

    public ISubscription register<A>(string name, Fn<A> run) {
      var cmd = new DConsole.Command(group, name, () => run());
      console.commands.Add(cmd);
      return new Subscription(() => console.commands.Remove(cmd));
    }

    public ISubscription register(string name, Action run) => register(name, () => { run(); return F.unit; });

    public ISubscription registerToggle(string name, IRxRef<bool> r) =>
      register($"{name}: toggle", () => r.value = !r.value);

    // One command per value to set, and one to clear.
    ISubscription registerOpts<A>(string name, IRxRef<Option<A>> r, IEnumerable<Option<A>> values) {
      var subs = new List<ISubscription> { register($"{name}?", () => r.value) };
      foreach (var v in values) subs.Add(register($"{name} = {v}", () => r.value = v));
      return new Subscription(() => { foreach (var s in subs) s.unsubscribe(); });
    }

    public ISubscription registerNumericOpt<A>(
      string name, IRxRef<Option<A>> r, A defaultValue, Numeric<A> num, IEnumerable<A> quickSetValues
    ) {
      var values = new List<Option<A>> { F.none<A>(), F.some(defaultValue) };
      foreach (var v in quickSetValues) values.Add(F.some(v));
      return registerOpts(name, r, values);
    }

    public ISubscription registerEnum<A>(string name, IRxRef<Option<A>> r, IEnumerable<Option<A>> values) =>
      registerOpts(name, r, values);

    public ISubscription registerBools(string name, IRxRef<Option<bool>> r) =>
      registerOpts(name, r, new[] { F.none<bool>(), F.some(true), F.some(false) });
  }

  // Keeps one action per key and runs it on the key's value once that value exists.
  public class SingletonActionRegistry<A> {
    readonly Dictionary<LazyVal<A>, Act<A>> actions = new Dictionary<LazyVal<A>, Act<A>>();

    public Act<A> this[LazyVal<A> key] {
      set {
        var first = !actions.ContainsKey(key);
        actions[key] = value;
        if (key.isCompleted) value(key.strict);
        else if (first) key.onComplete(a => actions[key](a));
      }
    }
  }
}

namespace com.beltelor.LORVARELLib.Components.DebugConsole {
  public static class EnumUtils {
    // None, then every value of the enum: the choices of an override.
    public static IEnumerable<Option<A>> GetValuesWithOption<A>() where A : struct, Enum {
      yield return F.none<A>();
      foreach (A a in Enum.GetValues(typeof(A))) yield return F.some(a);
    }
  }
}
