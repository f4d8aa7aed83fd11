/*
 * Replaces the browser's title tooltips on chosen elements with a styled paragraph that follows
 * the pointer. AddTo binds enter, leave and move handlers. Entering moves the title into data and
 * shows the tip, and leaving puts the title back. The _tip field, shared with ClearTips, holds the
 * element whose tip is showing, so code can close it.
 */
namespace ZendeNex {
  using System;
  using System.Runtime.CompilerServices;
  using jQueryApi;

  public static class ToolTips {

    /// <summary>
    /// css classes for tips
    /// </summary>
    const string Css = @"
.tooltip {
	display: none;
	position:absolute;
	border:1px solid #333;
	background-color:#161616;
	border-radius:5px;
	padding: 2px 10px;
	color:#fff;
	font-size:12px Arial;
	margin-top: -26px;
	margin-right: 0;
	vertical-align: middle;
	line-height: 25px;
	white-space: nowrap;
	overflow: visible;
    z-index: 99;
}
.tooltip:after {
	content: '';
	position: absolute;
	border-style: solid;
	border-width: 5px 9px 5px 0px;
	border-color: transparent #000;
	display: block;
	width: 0;
	z-index: 1;
	left: -9px;
	top: 9px;
}
";

    /// <summary>
    /// Set on mouseenter and cleared on mouseleave or by ClearTips, so it is null whenever no tip
    /// is open.
    /// </summary>
    private static jQueryObject _tip;

    /// <summary>
    /// Style target element's title attribute as a tip
    /// </summary>
    /// <param name="sel"></param>
    public static void AddTo(jQueryObject sel) {
      // Keyed by the type's full name, so the styles are added once however many times AddTo runs.
      MyCss.AddStyleOnce(typeof(ToolTips).FullName, Css);
      sel.On("mouseenter", (jQueryEvent e) => {
        var el = _tip = (jQueryObject)jQuery.This;
        var tip = el.GetAttribute("title");
        // Removing the title stops the browser's own tooltip from showing beside this one; the
        // text is kept in data so it can be put back.
        el.Data("tipText", tip)
            .RemoveAttr("title");
        jQuery
          .FromHtml("<p class='tooltip AboveHider'></p>")
          .Html(tip)
          .AppendTo("body")
          .FadeIn(400);
      }).On("mouseleave", (jQueryEvent e) => {
        _tip = null;
        var el = (jQueryObject)jQuery.This;
        // Restores the title from data and removes every .tooltip in the page, not only this
        // element's tip.
        el.Attribute("title", (string)el.GetDataValue("tipText"));
        jQuery.Select(".tooltip").Remove();
      }).On("mousemove", (jQueryEvent e) => {
        // With the pointer at (100, 200) the tip goes to left 125 and top 210, and the CSS
        // margin-top of -26px then lifts it above the pointer's line.
        var tipX = e.PageX + 25;
        var tipY = e.PageY + 10;
        jQuery.Select(".tooltip").CSS(new Dictionary(
          "top", tipY,
          "left", tipX
        ));
      });
    }

    /// <summary>
    /// Turn off last manually run tooltip
    /// </summary>
    public static void ClearTips() {
      // Does the same as mouseleave for the element that last showed a tip, so a tip can be closed
      // without the pointer leaving.
      if (_tip != null) {
        _tip.Attribute("title", (string)_tip.GetDataValue("tipText"));
        jQuery.Select(".tooltip").Remove();
        _tip = null;
      }
    }
  }
}
