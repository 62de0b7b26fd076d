/*
 * Picture row built from seven strings in field order, with an indexed timestamp derived from its
 * date and is_promo starting false.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleSQL;

public class DataPics {

  public DataPics () {
  }

  public DataPics (List<string> s) {
    pic_id = s[0];
    type = int.Parse (s[1]);
    category = s[2];
    tags = s[3];
    show = int.Parse (s[4]);
    date = s[5];
    is_safe = int.Parse (s[6]);

    String format = "yyyyMMdd";
    // A space at position 8 means a time follows, e.g. "20200101 08:30" parses as yyyyMMdd HH:mm
    // and gives 1577867400 seconds since 1970; any other text must be exactly yyyyMMdd.
    if (date.IndexOf (" ") == 8) {
      format = "yyyyMMdd HH:mm";
    }

    DateTime dt1 = new System.DateTime (1970, 1, 1);
    DateTime dt2 = DateTime.ParseExact (date, format, null);
    TimeSpan ts = dt2 - dt1;
    timestamp = (int) ts.TotalSeconds;
    is_promo = false;
  }



  [PrimaryKey]
  public string pic_id { get; set; }
  public int type { get; set; }
  public string category { get; set; }
  public string tags { get; set; }
  public int show { get; set; }
  public string date { get; set; }

  [Indexed]
  public int timestamp { get; set; }
  public int is_safe { get; set; }
  public bool is_promo { get; set; }
}
