/*
 * Category row keyed by name; the list constructor parses item 1 as an integer priority.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleSQL;

public class DataCategory {

  public DataCategory () {
  }

  public DataCategory (List<string> s) {
    name = s[0];
    priority = int.Parse(s[1]);
  }

  [PrimaryKey]
  public string name { get; set; }
  public int priority { get; set; }
}
