// Stand-in for Script#'s jQueryApi and jQuery UI's position: declarations only, the members that
// src/ calls, named as jQuery names them.
using System;
using System.Html;
using System.Runtime.CompilerServices;

namespace jQueryApi {
  public delegate void jQueryEventHandler(jQueryEvent e);
  public delegate void AjaxSuccessCallback(object data, string textStatus, jQueryXmlHttpRequest request);
  public delegate void AjaxErrorCallback(jQueryXmlHttpRequest request, string textStatus, Exception error);

  [Imported][ScriptName("$")]
  public static class jQuery {
    [ScriptAlias("$")] public static extern jQueryObject Select(string selector);
    [ScriptAlias("$")] public static extern jQueryObject Select(string selector, jQueryObject context);
    [ScriptAlias("$")] public static extern jQueryObject FromHtml(string html);
    [ScriptAlias("$")] public static extern jQueryObject FromElement(Element element);
    [ScriptAlias("$(document)")] public static extern jQueryObject Document { get; }
    [ScriptAlias("$(window)")] public static extern jQueryObject Window { get; }
    [ScriptAlias("$(this)")] public static extern object This { get; }
    public static extern object Extend(object target, object source);
    public static extern bool IsArray(object o);
    public static extern void Ajax(jQueryAjaxOptions options);
  }

  [Imported]
  public class jQueryObject {
    public extern int Length { get; }
    public extern Element this[int index] { get; }
    public extern jQueryObject AppendTo(jQueryObject target);
    public extern jQueryObject AppendTo(string target);
    public extern jQueryObject AppendTo(Element target);
    public extern jQueryObject InsertAfter(jQueryObject target);
    public extern jQueryObject Append(jQueryObject content);
    public extern jQueryObject Prepend(string html);
    [ScriptName("css")] public extern jQueryObject CSS(Dictionary properties);
    [ScriptName("css")] public extern string GetCSS(string name);
    [ScriptName("width")] public extern int GetWidth();
    [ScriptName("height")] public extern int GetHeight();
    [ScriptName("val")] public extern string GetValue();
    [ScriptName("attr")] public extern string GetAttribute(string name);
    [ScriptName("attr")] public extern jQueryObject Attribute(string name, string value);
    public extern jQueryObject RemoveAttr(string name);
    public extern jQueryObject AddClass(string className);
    public extern jQueryObject Html(string html);
    [ScriptName("html")] public extern string GetHtml();
    public extern jQueryObject Text(string text);
    public extern jQueryObject Data(string key, object value);
    [ScriptName("data")] public extern object GetDataValue(string key);
    public extern jQueryObject RemoveData(string key);
    public extern jQueryObject Find(string selector);
    public extern jQueryObject Show();
    public extern jQueryObject FadeIn(int duration);
    public extern jQueryObject Remove();
    public extern jQueryObject Detach();
    public extern jQueryObject Empty();
    public extern jQueryObject Clone();
    public extern jQueryObject Each(Action<int, Element> fn);
    public extern jQueryObject Each(Func<int, Element, bool> fn);
    public extern jQueryObject Bind(string events, jQueryEventHandler handler);
    public extern jQueryObject Unbind(string events);
    public extern jQueryObject On(string events, jQueryEventHandler handler);
    public extern jQueryObject Trigger(string eventName);
    public extern jQueryObject Trigger(string eventName, object[] extraParameters);
    public extern jQueryObject Click(jQueryEventHandler handler);
    [ScriptName("mousedown")] public extern jQueryObject MouseDown(jQueryEventHandler handler);
    [ScriptSkip] public extern T Plugin<T>();
  }

  [Imported]
  public sealed class jQueryEvent {
    public extern Element Target { get; }
    public extern int PageX { get; }
    public extern int PageY { get; }
    public extern void PreventDefault();
    public extern void StopPropagation();
  }

  [Imported]
  public sealed class jQueryXmlHttpRequest { }

  [Imported][ScriptName("Object")]
  public sealed class jQueryAjaxOptions {
    public string Url;
    public string Type;
    public string DataType;
    public object Data;
    public bool Cache;
    public AjaxSuccessCallback Success;
    public AjaxErrorCallback Error;
  }
}

namespace jQueryApi.UI {
  [Imported]
  public sealed class PositionObject : jQueryObject {
    public extern jQueryObject Position(PositionOptions options);
  }
  [Imported][ScriptName("Object")]
  public sealed class PositionOptions {
    public extern PositionOptions(params object[] nameValuePairs);
  }
}
