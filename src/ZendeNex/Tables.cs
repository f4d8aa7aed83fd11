/*
 * Builds a jQuery table from a list of dictionaries: a header row from the first dictionary's
 * keys, then one row per dictionary, leaving out any keys named in the options' skip list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using jQueryApi;

namespace ZendeNex {
  public static class Tables {



    [AlternateSignature]
    public static extern jQueryObject AsTable(List<Dictionary> list);
    public static jQueryObject AsTable(List<Dictionary> list, TableOptions opt) {
      // A missing options object or skip list is treated as skipping nothing.
      opt = opt ?? new TableOptions();
      opt.skip = opt.skip ?? new List<string>();

      var table = jQuery.FromHtml("<table/>");

      int ix = 0;
      foreach (Dictionary dict in list) {
        // Header cells come from the first dictionary only, while each data row follows its own
        // dictionary's keys and key order.
        if (ix++ == 0) { // <th>
          var th = jQuery.FromHtml("<tr/>").AppendTo(table);
          foreach (KeyValuePair<string, object> kv in dict) {
            if (opt.skip.Contains(kv.Key)) continue;
            jQuery.FromHtml("<th/>")
              .Text(kv.Key)
              .AppendTo(th);
          }
        }

        var tr = jQuery.FromHtml("<tr/>").AppendTo(table);
        foreach (KeyValuePair<string, object> kv in dict) {
          if (opt.skip.Contains(kv.Key)) continue;
          jQuery.FromHtml("<td/>")
            .Text((kv.Value ?? "").ToString())
            .AppendTo(tr);
        }
      }


      return table;
    }



  }
  /// <summary>
  /// Options for AsTable; skip names the dictionary keys to leave out of both the header and the
  /// data rows.
  /// </summary>
  public sealed class TableOptions {
    public List<string> skip;
  }
}
