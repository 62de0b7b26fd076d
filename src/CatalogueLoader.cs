using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleSQL;

/// <summary>
/// Runs first in LoadingScene: opens the database and fills the catalogue from the shipped data,
/// so the dialogs that wake after it can query DataManager.
/// </summary>
public class CatalogueLoader : MonoBehaviour
{
    public SimpleSQLManager dbManager;

    void Awake()
    {
        Singleton<DataManager>.Instance.Init(dbManager);

        DataLevelCsv levelCsv = Singleton<DataLevelCsv>.Instance;
        if (levelCsv.GetAllLevels().Count == 0)
        {
            for (int i = 0; i < 9; i++)
            {
                levelCsv.InitedPartData(i);
            }
        }

        DataManager dm = Singleton<DataManager>.Instance;
        dm.InsertCategoryDatas(LoadRows("Data/category"));
        dm.InsertPicDatas(levelCsv.GetAllLevels());
        dm.InsertPromoDatas(LoadRows("Data/promo"));
        dm.InsertBannerDatas(LoadRows("Data/banner"));
        dm.InsertBackgroundDatas(LoadRows("Data/background"));
    }

    // Same layout as the level files: a header line, then one row per line split on ','.
    public static List<List<string>> LoadRows(string path)
    {
        List<List<string>> rows = new List<List<string>>();
        TextAsset ta = Resources.Load(path) as TextAsset;
        if (ta == null)
        {
            Debug.LogWarning("CatalogueLoader: missing " + path);
            return rows;
        }
        string[] lines = ta.text.Replace("\r\n", "\n").Split('\n');
        for (int i = 1; i < lines.Length; i++)
        {
            if (!String.IsNullOrEmpty(lines[i]))
            {
                rows.Add(new List<string>(lines[i].Split(',')));
            }
        }
        return rows;
    }
}
