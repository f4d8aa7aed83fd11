namespace ZendeNex {
  using System.Html;
  using System.Runtime.CompilerServices;
  using jQueryApi;

  public static class Text {

    /// <summary>
    /// Get selected text within an input element
    /// from? http://stackoverflow.com/questions/11041933/get-selected-text-from-an-input-field
    /// </summary>
    /// <returns></returns>
    public static string GetSelectedText() {
      string text = "";
      if (Script.Literal<bool>("window.getSelection")) {
        text = Script.Literal<string>("window.getSelection()");
      } else if (Script.Literal<bool>("document.getSelection")) {
        text = Script.Literal<string>("document.getSelection()");
      } else if (Script.Literal<bool>("document.selection")) {
        text = Script.Literal<string>("document.selection.createRange().text");
      }
      // Selection objects are turned into strings here. When no selection API exists, the result
      // is the empty string.
      return Script.Literal<string>("{0}.toString()", text);
    }

    /// <summary>
    /// Set text selection inside an input element
    /// from? http://stackoverflow.com/questions/499126/jquery-set-cursor-position-in-text-area
    /// </summary>
    /// <param name="el"></param>
    /// <param name="start"></param>
    /// <param name="end"></param>
    public static void SelectRange(jQueryObject el, int start, int end) {
      // When end is omitted, the selection runs from start to the end of the field's value.
      if (Arguments.Length < 3) end = el.GetValue().Length;
      el.Each(delegate(int i, Element domEl) {
        Script.Literal("{0}.focus()", domEl);
        if (Script.Literal<bool>("{0}.setSelectionRange", domEl)) {
          Script.Literal("{0}.setSelectionRange({1},{2})", domEl, start, end);
        } else if (Script.Literal<bool>("{0}.createTextRange", domEl)) {
          // After collapse, start and end both sit at 0. End is moved first so that moving start
          // does not pass it. For example, start 2 and end 5 select characters 2 to 4.
          Script.Literal("var range = {0}.createTextRange();range.collapse(true);range.moveEnd('character', {2});range.moveStart('character', {1});range.select();", domEl, start, end);
        }
        return true;
      });
    }

    /// <summary>
    /// Set caret to position 'start' inside an input element
    /// from? http://stackoverflow.com/questions/499126/jquery-set-cursor-position-in-text-area
    /// </summary>
    /// <param name="el"></param>
    /// <param name="start"></param>
    [AlternateSignature]
    public static extern void SelectRange(jQueryObject el, int start);

    /// <summary>
    /// For the element, return the font size and
    /// line height in px that most closely fills
    /// its bounding box.
    /// </summary>
    /// <param name="el"></param>
    /// <returns></returns>
    public static Dictionary FitPx(jQueryObject el, double lineHeightRatio) {
      int width = el.GetWidth();
      int height = el.GetHeight();
      int fontSize = Number.ParseInt(el.GetCSS("font-size"));
      // The clone is emptied and put in el's place so that it keeps el's styling and layout. el is
      // detached while its HTML is measured in an inline-block box inside the clone.
      jQueryObject outer = el.Clone().Empty().CSS(new Dictionary("overflow", "hidden")).InsertAfter(el),
                   box;
      el.Detach();
      box = jQuery.FromHtml("<div/>")
        .CSS(new Dictionary("display", "inline-block", "overflow", "visible", "font-size", fontSize))
        .AppendTo(outer)
        .Html(el.GetHtml());
      // Shrinks by 1px until the box fits, but never below 8px. For example, a ratio of 1.2 at
      // 15px gives a 18px line height.
      while ((box.GetHeight() > height || box.GetWidth() > width)
              && fontSize > 8) {
        fontSize -= 1;
        box.CSS(new Dictionary("font-size", fontSize + "px", "line-height", Number.ParseInt(fontSize * lineHeightRatio) + "px"));
      }
      // Puts el back where it was before the measuring elements are removed.
      el.InsertAfter(outer);
      box.Remove();
      outer.Remove();
      return new Dictionary("font-size", fontSize, "line-height", Number.ParseInt(fontSize * lineHeightRatio) + "px");
    }

    /// <summary>
    /// Return size of 1.0 'em' in px
    /// </summary>
    /// <returns></returns>
    [AlternateSignature]
    public static extern double PxPerEm();

    public static double PxPerEm(jQueryObject el) {
      // If el is empty or omitted, the body is measured.
      Element where = (el != null ? el[0] : null) ?? Document.Body;
      Element div = Document.CreateElement("div");
      div.Style.Position = "absolute";
      div.Style.Width = "1000em";
      where.AppendChild(div);
      // Measuring 1000em gives sub-pixel precision from the integer offsetWidth. For example,
      // 16000 / 1000 gives 16 px per em.
      double width = div.OffsetWidth / 1000;
      where.RemoveChild(div);
      return width;
    }

    public static void PxToEm(jQueryObject el) {
      double pxPerEm = PxPerEm(el);
      // For example, 320px wide at 16 px per em becomes 20em.
      el.CSS(new Dictionary(
            "width", el.GetWidth() / pxPerEm + "em",
            "height", el.GetHeight() / pxPerEm + "em"
          )
      );
    }
  }
}
