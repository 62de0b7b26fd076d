/*
 * Row linking a picture id to a category; both columns are indexed.
 */
using UnityEngine;
using SimpleSQL;

public class DataCatPicMap {

  public DataCatPicMap () {
  }

  [Indexed]
  public string pic_id { get; set; }
  [Indexed]
  public string category { get; set; }
}
