/*
 * Maps a picture id to its background colour; the list constructor reads the first two items in
 * that order.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleSQL;

// <background pic_id="6001BP" background="#96EBF6" />
public class DataBackground {

  public DataBackground () {
  }

  public DataBackground (List<string> s) {
    pic_id = s[0];
    background = s[1];
  }

  [PrimaryKey]
  public string pic_id { get; set; }
  public string background { get; set; }
}
