/*
 * Holds one banner row built from a list of nine strings in field order, and derives an indexed
 * timestamp from its target date.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleSQL;

public class DataBanner {
  public DataBanner () {
  }

  public DataBanner (List<string> s) {
    banner_id = s[0];
    banner_type = s[1];
    banner_pic = s[2];
    banner_title = s[3];
    banner_desc = s[4];
    button_tag = s[5];
    button_pic = s[6];
    target_pics = s[7];
    target_date = s[8];

    // Seconds from 1970-01-01 to midnight of the target date; e.g. "20200101" gives 1577836800.
    // ParseExact throws if the text is not exactly in yyyyMMdd form.
    DateTime dt1 = new System.DateTime (1970, 1, 1);
    DateTime dt2 = DateTime.ParseExact (target_date, "yyyyMMdd", null);
    TimeSpan ts = dt2 - dt1;
    timestamp = (int) ts.TotalSeconds;
  }

  public string banner_id { get; set; }
  public string banner_type { get; set; }
  public string banner_pic { get; set; }
  public string banner_title { get; set; }
  public string banner_desc { get; set; }
  public string button_tag { get; set; }
  public string button_pic { get; set; }
  public string target_pics { get; set; }
  public string target_date { get; set; }
  [Indexed]
  public int timestamp { get; set; }
}
