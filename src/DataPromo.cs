/*
 * Promotion row from four strings: category, picture id, integer priority and a yyyyMMdd date. The
 * date becomes seconds since 1970 in the indexed timestamp, e.g. 20200101 gives 1577836800.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleSQL;

public class DataPromo {

  public DataPromo () {
  }

  public DataPromo (List<string> s) {
    category = s[0];
    pic_id = s[1];
    priority = int.Parse (s[2]);
    date = s[3];

    DateTime dt1 = new System.DateTime (1970, 1, 1);
    DateTime dt2 = DateTime.ParseExact (date, "yyyyMMdd", null);
    TimeSpan ts = dt2 - dt1;
    timestamp = (int) ts.TotalSeconds;
  }

  public string category { get; set; }
  public string pic_id { get; set; }
  public int priority { get; set; }
  public string date { get; set; }
  [Indexed]
  public int timestamp { get; set; }
}
