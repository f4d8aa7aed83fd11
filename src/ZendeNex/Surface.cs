namespace ZendeNex {
  using System;
  using System.Collections.Generic;
  using System.Html;
  using System.Runtime.CompilerServices;
  using jQueryApi;
  using UI = jQueryApi.UI;

  //
  // Manages window sizing/placement
  //
  [IgnoreNamespace]
  public static class Surface {

    /// <summary>
    /// Style to push stuff above hider and glass.
    /// Add "AboveHider" class to any item to rocket
    /// it above the Hider.
    /// </summary>
    public const string AboveStyles = ".HiderZee {z-index: 2000;} .GlassZee {z-index: 2100;} .AboveHider {z-index: 2200;} .AboveGlass {z-index: 2300;}";

    /// <summary>
    /// Track state (on or off) of modal hider. If greater than zero, we are on
    /// </summary>
    private static int _hiderCount = 0;

    /// <summary>
    /// Track state (on or off) of modal hider.
    /// </summary>
    private static jQueryObject HiderElement;

    /// <summary>
    /// Track state (on or off) of modal spinner
    /// </summary>
    private static int _spinnerCnt;
    /// <summary>
    /// Runs once, from the SpinnerTgB initializer, when the class is first initialized. Once the
    /// site is ready, a "Spinner" event triggered on the document calls SpinnerTg.
    /// </summary>
    private static bool AddSpinner() {
      DrateVan.SytenexSite.Ready(delegate {
        jQuery.Document.Bind("Spinner", Surface.SpinnerTg);
      }, null);
      return !SpinnerTgB;
    }
    private static readonly bool SpinnerTgB = Surface.AddSpinner();

    /// <summary>
    /// Style obj for a glass or hider
    /// </summary>
    /// <param name="bkgnd"></param>
    /// <returns></returns>
    public static Dictionary GlassCss(string bkgnd) {
      // The size is taken from the whole document rather than the viewport, so scrolled content is
      // covered too. After the document size changes, ReSurface must be called.
      return new Dictionary(
            "position", "absolute",
            "top", 0,
            "left", 0,
            "width", Metrics.DocumentWidth(),
            "height", Metrics.DocumentHeight(),
            "margin", 0,
            "padding", 0,
            "background", bkgnd
      );
    }

    /// <summary>
    /// Asynchronous surface
    /// </summary>
    /// <param name="awp"></param>
    /// <param name="hiderOn"></param>
    [AlternateSignature]
    public static extern void HiderAw(Await awp, bool hiderOn);

    /// <summary>
    /// Asynchronous surface
    /// </summary>
    /// <param name="awp"></param>
    /// <param name="hiderOn"></param>
    /// <param name="opacity"></param>
    public static void HiderAw(Await awp, bool hiderOn, double opacity) {
      Hider(hiderOn, opacity);
      awp.Done();
    }

    /// <summary>
    /// Turn a modal hider on or off. Suppresses any events that escape
    /// through the hider. To disable or enable specific events, bind after
    /// this call returns. jQuery events are canceled as are touch events.
    /// </summary>
    /// <param name="hiderOn">true to turn on, false to turn off</param>
    /// <returns>the new hider element or null</returns>
    [AlternateSignature]
    public static extern jQueryObject Hider(bool hiderOn);

    /// <summary>
    /// Turn a modal hider on or off. Suppresses any events that escape through the hider.
    /// To disable or enable specific events, bind after this call returns.
    /// jQuery events are canceled as are touch events.
    /// </summary>
    /// <param name="hiderOn">true to turn on, false to turn off</param>
    /// <param name="opacity">0.0 - 1.0</param>
    /// <returns>the new hider element or null</returns>
    [AlternateSignature]
    public static extern jQueryObject Hider(bool hiderOn, double opacity);
    /// <summary>
    /// Turning on the first time creates the #HiderSurface div. Later calls only raise the count
    /// and return it, so nested on/off pairs share one hider and only the last off removes it. When
    /// opacity or background is omitted, 0.75 and black are used. Both apply only when the div is
    /// created.
    /// </summary>
    public static jQueryObject Hider(bool hiderOn, double opacity, string background) {
      MyCss.AddStyleOnce(AboveStyles);
      opacity = Script.Value(opacity, 0.75);
      if (hiderOn) {
        if (_hiderCount++ > 0)
          return jQuery.Select("#HiderSurface");
        else {
          HiderElement = jQuery.FromHtml("<div id='HiderSurface'/>")
            .AppendTo(Document.Body)
            .CSS(GlassCss(background ?? "#000"))
            .CSS(new Dictionary("opacity", opacity))
            .AddClass("HiderZee")
            .Show();
          Snsb.SwallowAllMouseEvents(HiderElement);
          return HiderElement;
        }
      } else {
        // The hider and the .HiderSpinner elements are removed only when the count falls to zero.
        // An off call while no hider is on leaves the count at zero.
        if (_hiderCount > 0 && --_hiderCount > 0)
          return jQuery.Select("#HiderSurface");
        else {
          jQuery.Select(".HiderSpinner").Remove();
          jQueryObject el = HiderElement;
          HiderElement = null;
          if (el != null) {
            Snsb.SvCnt++;
            el.Remove();
          }
          return null;
        }
      }
    }

    /// <summary>
    /// Put virtual glass on the body element to catch clicks.
    /// Interacts with GlassOff - see note there.
    /// </summary>
    /// <returns></returns>
    [AlternateSignature]
    public static extern jQueryObject Glass();

    /// <summary>
    /// Put virtual glass on the body element to catch clicks.
    /// Interacts with GlassOff - see note there.
    /// </summary>
    /// <param name="clickFn"></param>
    /// <returns></returns>
    public static jQueryObject Glass(jQueryEventHandler clickFn) {
      MyCss.AddStyleOnce(AboveStyles);
      // Only one glass exists at a time. An earlier one is turned off first, and its handler runs.
      GlassOff();
      jQueryObject glass = jQuery.FromHtml("<div class='VirtualGlass'/>");
      glass
        .AppendTo(Document.Body)
        .CSS(GlassCss("transparent"))
        .AddClass("GlassZee")
        .MouseDown(delegate(jQueryEvent e) {
          // Only a mousedown on the glass itself, not on a child, turns the glass off, and only
          // when a click handler was given. GlassOff then runs the handler stored under
          // GlassOffFn. Every mousedown is cancelled either way.
          if (e.Target == glass[0]) {
            if (clickFn != null) {
              Surface.GlassOff();
            }
          }
          Snsb.CancelEvent(e);
        });
      glass.Data("GlassOffFn", clickFn);
      // The glass is sized to the document when it is created, so on window resize it is rebuilt
      // at the new size. The click handler is taken off first so that tearing down the old glass
      // does not run it.
      jQuery.Window.Unbind("resize.Glass").Bind("resize.Glass", delegate {
        // capture our users function if any
        jQueryObject el = jQuery.Select("body > .VirtualGlass");
        var storedClickFn = (jQueryEventHandler)el.GetDataValue("GlassOffFn");
        // remove ourselves so turning off glass doesn't call the users function
        el.RemoveData("GlassOffFn");
        GlassOff();
        Glass(storedClickFn);
      });
      return glass;
    }

    /// <summary>
    /// turn off virtual glass
    /// </summary>
    [AlternateSignature]
    public static extern void GlassOff();

    /// <summary>
    /// turn off virtual glass
    /// </summary>
    /// <param name="noClick">true to prevent run of event handler, else false default</param>
    public static void GlassOff(bool noClick) {
      jQueryObject el = jQuery.Select("body > .VirtualGlass");
      if (el.Length > 0) {
        el.Each(delegate(int i, Element domEl) {
          var glass = jQuery.FromElement(domEl);
          var fn = (Action)glass.GetDataValue("GlassOffFn");
          // When noClick is omitted, it is falsy, so the stored handler runs.
          if (!noClick && fn != null)
            fn();
          // An element whose GlassStay data is not truthy is removed, and all ".Glass" window
          // handlers are unbound with it.
          if (!(bool)glass.GetDataValue("GlassStay")) {
            jQuery.Window.Unbind(".Glass");
            // remove data and element
            glass.RemoveData("GlassOffFn");
            glass.RemoveData("GlassStay");
            glass.Remove();
          }
        });
      }
    }
    /// <summary>
    /// Resize and position surface to match document.
    /// </summary>
    public static void ReSurface() {
      jQueryObject el = jQuery.Select("#HiderSurface, div.VirtualGlass");
      el.CSS(new Dictionary(
        "width", Metrics.DocumentWidth(),
        "height", Metrics.DocumentHeight()
      ));
    }

    public static void SpinnerOn() {
      Spinner(true);
    }

    public static void SpinnerOff() {
      Spinner(false);
    }

    /// <summary>
    /// Block UI with spinner until conditional function returns true if
    /// maxWait milliseconds pass without condition
    /// being met plus interval, run fn and turn off spinner.
    /// </summary>
    /// <param name="fn"></param>
    /// <param name="condition"></param>
    [AlternateSignature]
    public static extern void SpinWaitOn(Action fn, Func<bool> condition);

    [AlternateSignature]
    public static extern void SpinWaitOn(Action<jQueryObject> fn, string condition, int maxWait);

    /// <summary>
    /// The spinner is turned off before fn runs, so fn can start its own spinner or hider. maxWait
    /// defaults to 60000 ms.
    /// </summary>
    public static void SpinWaitOn(Action<object> fn, Func<bool> condition, int maxWait) {
      Surface.Spinner(true);
      Snsb.WaitOn(
            delegate(object o) {
              Surface.Spinner(false);
              fn(o);
            },
            condition,
            Script.Value(maxWait, 60000)
      );
    }

    /// <summary>
    /// Respond to "Spinner" event to turn spinner on or off.
    /// To get spinner spinning, do the following:<br />
    /// <c>jQuery.Document.Trigger("Spinner");</c><br />
    /// To stop the spinner:<br />
    /// <c>jQuery.Document.Trigger("Spinner", false);</c><br />
    /// </summary>
    /// <param name="e">Event (ignored) (defaults to null)</param>
    [AlternateSignature]
    public static extern void SpinnerTg(jQueryEvent e);

    /// <summary>
    /// Surface access: Spinner(bool)
    /// </summary>
    /// <param name="on">true to turn on</param>
    [AlternateSignature]
    public static extern void Spinner(bool on);


    /// <summary>
    /// Respond to "Spinner" event to turn spinner on or off.
    /// To get spinner spinning, do the following:<br />
    /// <c>jQuery.Document.Trigger("Spinner");</c><br />
    /// To stop the spinner:<br />
    /// <c>jQuery.Document.Trigger("Spinner", false);</c><br />
    /// </summary>
    /// <param name="e">Event (ignored) (defaults to null)</param>
    /// <param name="on">true to turn on spinner, false to turn off</param>
    /// <param name="opacity">hider opacity (defaults to 0.8)</param>
    public static void SpinnerTg(jQueryEvent e, bool on, double opacity) {
      // The event without an argument, as above, turns the spinner on.
      if (on || Arguments.Length < 2) {
        if (_spinnerCnt++ > 0) return;
        // Only the first of nested on calls creates the hider and spinner. A non-numeric opacity
        // falls back to 0.8.
        Surface.Hider(true, Type.GetScriptType(opacity) == "number" ? opacity : 0.8);
        var spnr = (UI.PositionObject)jQuery.FromHtml("<div id='HiderSpinner' class='AboveHider' style='width:300px;text-align:center;'>"
            + "<img src='" + Uri.Join(Project.Config.ImgPath2, "loading.gif") + "'>"
            + "</div>"
        ).AppendTo(Document.Body);
        Snsb.Defer(
              delegate {
                spnr.Position(new UI.PositionOptions(
                      "my", "center",
                      "at", "center",
                      "of", Window.Self
                ));
              },
              -1
        );
      } else {
        // An off call while the spinner is not on changes nothing, so another caller's hider
        // stays and the count never goes negative.
        if (_spinnerCnt == 0 || --_spinnerCnt > 0) return;
        Surface.Hider(false);
        jQuery.Select("#HiderSpinner").Remove();
      }
    }

    /// <summary>
    /// Workhorse Spinner function called by the other 'Spinner' normally
    /// </summary>
    /// <param name="on"></param>
    /// <param name="opacity"></param>
    public static void Spinner(bool on, double opacity) {
      SpinnerTg(null, on, opacity);
    }

    /// <summary>
    /// Preload message
    /// </summary>
    /// <param name="msg"></param>
    public static void SpinnerMsg(string msg) {
      jQuery.Select("#HiderSpinner")
            .Prepend(string.Format("<p style='color:white;font-size:24pt;margin: 40px 20px;padding: 0;'>{0}</p>", msg));
    }
  }
}
