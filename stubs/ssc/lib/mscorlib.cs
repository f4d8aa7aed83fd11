// Stand-in for Script#'s reference assemblies (mscorlib, System.Serialization, System.Diagnostics):
// declarations only, with just the members that src/ calls. Compiled together with src/ by
// stubs/ssc, as Script# compiled against its own corlib; nothing here is emitted.
using System;
using System.Runtime.CompilerServices;

[Imported][IgnoreNamespace][ScriptName("Object")]
public sealed class Dictionary : System.Collections.IEnumerable {
  public extern Dictionary(params object[] nameValuePairs);
  public extern object this[string key] { get; set; }
  public extern System.Collections.IEnumerator GetEnumerator();
}

[Imported][IgnoreNamespace]
public static class Script {
  public static extern object Literal(string script, params object[] args);
  public static extern T Literal<T>(string script, params object[] args);
  [ScriptAlias("eval")] public static extern object Eval(string s);
  public static extern T Value<T>(T a, T b);
}

[Imported][IgnoreNamespace]
public static class Arguments {
  [ScriptAlias("arguments.length")] public static extern int Length { get; }
}

[Imported][IgnoreNamespace]
public static class Number {
  [ScriptAlias("parseInt")] public static extern int ParseInt(string s);
  [ScriptAlias("parseInt")] public static extern int ParseInt(double d);
}

namespace System {
  public class Object {
    [ScriptAlias("ss.typeOf")] public extern Type GetType();
    public extern virtual string ToString();
  }
  public abstract class ValueType { }
  public abstract class Enum : ValueType { }
  public struct Void { }
  public struct Boolean { }
  public struct Char { }
  public struct Int32 { }
  public struct Double { }
  public struct IntPtr { }
  public abstract class Array { public extern int Length { get; } }
  public abstract class Delegate { }
  public abstract class MulticastDelegate : Delegate { }
  public abstract class Attribute { }
  public interface IAsyncResult { }
  public delegate void AsyncCallback(IAsyncResult ar);
  public sealed class ParamArrayAttribute : Attribute { }
  [Imported]
  public sealed class String {
    public extern int Length { get; }
    public extern string Substr(int start);
    public extern string Substr(int start, int length);
    public extern char CharAt(int index);
    [ScriptAlias("ss.emptyString")] public static extern bool IsNullOrEmpty(string s);
    [ScriptAlias("ss.format")] public static extern string Format(string format, params object[] args);
  }
  [Imported]
  public sealed class Type {
    [ScriptAlias("ss.typeName({this})")] public extern string FullName { get; }
    [ScriptAlias("typeof {0}")] public static extern string GetScriptType(object o);
    [ScriptAlias("delete {0}[{1}]")] public static extern void DeleteField(object o, string name);
    [ScriptAlias("{0}[{1}] = {2}")] public static extern void SetField(object o, string name, object value);
  }
  [Imported]
  public sealed class Date {
    [ScriptAlias("ss.now()")] public static extern Date Now { get; }
    public extern double GetTime();
  }
  [Imported]
  public static class Math {
    [PreserveCase] public const double PI = 3.141592653589793;
    public static extern double Atan(double d);
  }
  [Imported]
  public class Exception { public extern string Message { get; } }
  public delegate void Action();
  public delegate void Action<T>(T a);
  public delegate void Action<T1, T2>(T1 a, T2 b);
  public delegate void Action<T1, T2, T3>(T1 a, T2 b, T3 c);
  public delegate TResult Func<TResult>();
  public delegate TResult Func<T, TResult>(T a);
  public delegate TResult Func<T1, T2, TResult>(T1 a, T2 b);
}

namespace System.Reflection {
  public sealed class DefaultMemberAttribute : Attribute { public DefaultMemberAttribute(string name) { } }
}

namespace System.Collections {
  public interface IEnumerable { IEnumerator GetEnumerator(); }
  public interface IEnumerator { object Current { get; } bool MoveNext(); }
}

namespace System.Collections.Generic {
  [Imported][IgnoreNamespace][ScriptName("Array")]
  public sealed class List<T> : IEnumerable {
    public extern List(params T[] items);
    public extern T this[int index] { get; set; }
    public extern int Length { get; }
    [ScriptName("push")] public extern void Add(T item);
    [ScriptName("includes")] public extern bool Contains(T item);
    public extern IEnumerator GetEnumerator();
  }
  [Imported][IgnoreNamespace][ScriptName("Object")]
  public sealed class Dictionary<TKey, TValue> : IEnumerable {
    public extern Dictionary(params object[] nameValuePairs);
    public extern TValue this[TKey key] { get; set; }
    public extern IEnumerator GetEnumerator();
  }
  [Imported]
  public struct KeyValuePair<TKey, TValue> {
    public TKey Key;
    public TValue Value;
  }
}

namespace System.Serialization {
  [Imported][ScriptName("JSON")]
  public static class Json {
    public static extern object Parse(string json);
    public static extern string Stringify(object o);
  }
}

namespace System.Diagnostics {
  [Imported]
  public static class Debug {
    [ScriptAlias("console.assert")] public static extern void Assert(bool condition, string message);
  }
}

namespace System.Runtime.CompilerServices {
  public sealed class ImportedAttribute : Attribute { }
  public sealed class IgnoreNamespaceAttribute : Attribute { }
  public sealed class PreserveCaseAttribute : Attribute { }
  public sealed class PreserveNameAttribute : Attribute { }
  public sealed class AlternateSignatureAttribute : Attribute { }
  public sealed class ScriptSkipAttribute : Attribute { }
  public sealed class ScriptNameAttribute : Attribute { public ScriptNameAttribute(string name) { } }
  public sealed class ScriptAliasAttribute : Attribute { public ScriptAliasAttribute(string alias) { } }
}
