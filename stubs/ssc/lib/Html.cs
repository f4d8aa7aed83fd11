// Stand-in for Script#'s System.Html: declarations only, the members that src/ calls.
using System.Runtime.CompilerServices;

namespace System.Html {
  [Imported]
  public class Element {
    public extern CssStyle Style { get; }
    public extern int OffsetWidth { get; }
    public extern void AppendChild(Element child);
    public extern void RemoveChild(Element child);
  }
  [Imported]
  public sealed class CssStyle {
    public string Position;
    public string Width;
  }
  [Imported][ScriptName("document")]
  public static class Document {
    public static extern Element Body { get; }
    public static extern Element CreateElement(string tagName);
  }
  [Imported][ScriptName("window")]
  public static class Window {
    [ScriptAlias("window")] public static extern WindowInstance Self { get; }
    public static extern WindowInstance Open(string url, string name, string features);
  }
  [Imported]
  public sealed class WindowInstance {
    public extern void Close();
  }
}
