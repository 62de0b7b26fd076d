/*
 * Loads comma-separated level tables from Resources on demand, one table per category. Awake fixes
 * nine category names in conf and nine row lists in mLevels, matched by position. InitedPartData
 * fills one list from "Level/<name>". GetLevels and GetAllLevels return the rows as lists of raw
 * string fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DataLevelCsv : Singleton<DataLevelCsv>
{
    //<category id="popular" priority="1" name="流行" ios="1.0.0" androidsource="1.0.0" androidtarget="1.0.0"/>
    private List<String> conf;
    private List<List<string>> mLevelPopularData;
    private List<List<string>> mLevelAnimalData;
    private List<List<string>> mLevelKidsData;
    private List<List<string>> mLevelFoodData;
    private List<List<string>> mLevelNatureData;
    private List<List<string>> mLevelArtData;
    private List<List<string>> mLevelBuildingData;
    private List<List<string>> mLevelFashionData;
    private List<List<string>> mLevelHolidayData;

    /// <summary>
    /// Indexed by the same position as conf; each row is the list of fields from one line.
    /// </summary>
    private List<List<List<String>>> mLevels;
    string conf0 = "popular";
    string conf1 = "animal";
    string conf2 = "kids";
    string conf3 = "food";
    string conf4 = "nature";
    string conf5 = "art";
    string conf6 = "building";
    string conf7 = "fashion";
    string conf8 = "holiday";



    private void Awake()
    {
        conf = new List<string>();
        conf.Add(conf0);
        conf.Add(conf1);
        conf.Add(conf2);
        conf.Add(conf3);
        conf.Add(conf4);
        conf.Add(conf5);
        conf.Add(conf6);
        conf.Add(conf7);
        conf.Add(conf8);


        mLevelPopularData = new List<List<string>>();
        mLevelAnimalData = new List<List<string>>();
        mLevelKidsData = new List<List<string>>();
        mLevelFoodData = new List<List<string>>();
        mLevelNatureData = new List<List<string>>();
        mLevelArtData = new List<List<string>>();
        mLevelBuildingData = new List<List<string>>();
        mLevelFashionData = new List<List<string>>();
        mLevelHolidayData = new List<List<string>>();
        mLevels = new List<List<List<string>>>();

        mLevels.Add(mLevelPopularData);
        mLevels.Add(mLevelAnimalData);
        mLevels.Add(mLevelKidsData);
        mLevels.Add(mLevelFoodData);
        mLevels.Add(mLevelNatureData);
        mLevels.Add(mLevelArtData);
        mLevels.Add(mLevelBuildingData);
        mLevels.Add(mLevelFashionData);
        mLevels.Add(mLevelHolidayData);
    }

    public void InitedPartData(int part)
    {
        InitData(part);
    }

    private void InitData(int index)
    {
        // Indices past the nine categories are ignored; e.g. index 1 loads Level/animal.
        if (index >= conf.Count)
        {
            return;
        }

        TextAsset ta = Resources.Load("Level/" + conf[index]) as TextAsset;
        // Normalising CRLF first keeps a trailing carriage return out of each line's last field.
        String source = ta.text.Replace("\r\n", "\n");
        string[] lines = source.Split('\n');
        foreach (String s in lines)
        {
            if (!String.IsNullOrEmpty(s))
            {
                List<string> data = new List<string>();
                // A plain comma split, so a quoted field that contains a comma is split as well.
                string[] fields = s.Split(',');
                foreach (String field in fields)
                {
                    data.Add(field);
                }
                mLevels[index].Add(data);
            }
        }
        // Drops the header line. Each call appends again, so loading the same index twice
        // duplicates rows and removes only the list's first row.
        mLevels[index].RemoveAt(0);
    }

    public List<List<string>> GetLevels(int index)
    {
        // Returns the live list, which is empty until that part is loaded.
        return mLevels[index];
    }

    public List<List<string>> GetAllLevels()
    {
        // Rows follow category order; categories never loaded add nothing.
        List<List<string>> data = new List<List<string>>();
        for(int i = 0; i < mLevels.Count; i++)
        {
            data.AddRange(mLevels[i]);
        }

        return data;
    }
}
