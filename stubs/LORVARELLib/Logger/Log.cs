// Stand-in for the maker's library (com.beltelor.LORVARELLib.Logger): loggers that write to the engine's Debug log.
using System;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Logger {
  public interface ILog {
    Log.Level level { get; set; }
    void log(Log.Level level, object message, UnityEngine.Object context = null);
    ILog withScope(string scope);

    bool willLog(Log.Level level) => level >= this.level;
    bool isVerbose() => willLog(Log.Level.VERBOSE);
    bool isDebug() => willLog(Log.Level.DEBUG);
    bool isInfo() => willLog(Log.Level.INFO);
    bool isWarn() => willLog(Log.Level.WARN);
    void verbose(object message, UnityEngine.Object context = null) => log(Log.Level.VERBOSE, message, context);
    void debug(object message, UnityEngine.Object context = null) => log(Log.Level.DEBUG, message, context);
    void info(object message, UnityEngine.Object context = null) => log(Log.Level.INFO, message, context);
    void warn(object message, UnityEngine.Object context = null) => log(Log.Level.WARN, message, context);
    void error(object message, UnityEngine.Object context = null) => log(Log.Level.ERROR, message, context);
    void error(object message, Exception exception) => log(Log.Level.ERROR, $"{message}\n{exception}");
  }

  // Holds Log.Level outside Log itself, so that a file's `using static Log` (which imports only what Log
  // declares) does not bring a type named Level that clashes with the game's own.
  public abstract class LogLevels {
    public enum Level : byte { VERBOSE = 10, DEBUG = 20, INFO = 30, WARN = 40, ERROR = 50 }

    public static class Level_ {
      public static readonly ISerializedRW<Level> rw = SerializedRW.integer.map(
        i => Enum.IsDefined(typeof(Level), (byte) i) ? ((Level) i).some() : Option<Level>.None, l => (int) l
      );
    }
  }

  public sealed class Log : LogLevels, ILog {

    public static readonly ILog @default = new Log(Level.INFO, "");
    public static ILog d => @default;

    readonly string scope;
    public Level level { get; set; }
    Log(Level level, string scope) { this.level = level; this.scope = scope; }

    public ILog withScope(string scope) => new ScopedLog(this, scope);

    public void log(Level level, object message, UnityEngine.Object context = null) {
      if (level < this.level) return;
      var s = $"[{level}]{scope} {message}";
      if (level >= Level.ERROR) Debug.LogError(s, context);
      else if (level >= Level.WARN) Debug.LogWarning(s, context);
      else Debug.Log(s, context);
    }

    // Writes through its parent, with the scope before each message.
    sealed class ScopedLog : ILog {
      readonly ILog parent;
      readonly string scope;
      public ScopedLog(ILog parent, string scope) { this.parent = parent; this.scope = scope; }
      public Level level { get => parent.level; set => parent.level = value; }
      public void log(Level level, object message, UnityEngine.Object context = null) => parent.log(level, $"[{scope}] {message}", context);
      public ILog withScope(string scope) => new ScopedLog(this, scope);
    }
  }

  // A message with tags and extra values, logged as its text.
  public sealed class LogEntry {
    public readonly string message;
    public readonly ImmutableArray<Tpl<string, string>> tags, extras;
    public readonly Option<Backtrace> backtrace;
    public readonly Option<UnityEngine.Object> context;

    public LogEntry(
      string message, ImmutableArray<Tpl<string, string>> tags, ImmutableArray<Tpl<string, string>> extras,
      Option<Backtrace> backtrace, Option<UnityEngine.Object> context
    ) {
      this.message = message;
      this.tags = tags;
      this.extras = extras;
      this.backtrace = backtrace;
      this.context = context;
    }

    public override string ToString() =>
      message + string.Concat(tags.Concat(extras).Select(t => $"\n  {t._1}={t._2}"));
  }

  // The stack trace of a log entry.
  public sealed class Backtrace {
    public readonly string trace;
    public Backtrace(string trace) { this.trace = trace; }
    public override string ToString() => trace;
  }
}
