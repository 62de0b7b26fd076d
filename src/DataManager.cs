/*
 * Keeps the app's picture catalogue in a local database through SimpleSQL and builds the lists the
 * screens show. Init must run first: it stores the manager and creates all six tables that every
 * other method uses. The Insert methods take rows already split into strings, build a data object
 * from each and write it; most of them first empty their table, so each call replaces the whole
 * set. The Get methods read the data back. The picture queries split results around today's UTC
 * midnight in Unix seconds, then join new, promoted and older pictures into one list. OnDestroy
 * closes and disposes the connection.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleSQL;


public class DataManager : Singleton<DataManager>
{

    /// <summary>
    /// Set only by Init. Every query goes through it, so a call made before Init throws a
    /// NullReferenceException.
    /// </summary>
    SimpleSQLManager dbManager;

    public void Init(SimpleSQLManager db)
    {

        dbManager = db;

        CheckTables();
    }


    /// <summary>
    /// Runs from Init so every table that the Insert and Get methods name is set up before use.
    /// </summary>
    void CheckTables()
    {
        dbManager.CreateTable<DataCategory>();
        dbManager.CreateTable<DataPics>();
        dbManager.CreateTable<DataPromo>();
        dbManager.CreateTable<DataCatPicMap>();
        dbManager.CreateTable<DataBanner>();
        dbManager.CreateTable<DataBackground>();
    }  

    public void InsertBackgroundDatas(List<List<string>> datas)
    {

        // Emptying the table first makes each call a full replacement: rows absent from datas are
        // gone afterwards, and an empty datas leaves the table empty.
        dbManager.Execute("DELETE FROM DataBackground");


        foreach (List<string> data in datas)
        {
            DataBackground bg = new DataBackground(data);

            string sql = "INSERT INTO DataBackground (pic_id, background) VALUES (?, ?)";
            int affected = dbManager.Execute(sql, bg.pic_id, bg.background);
        }
    }


    /// <summary>
    /// Replaces every category with the rows given, clearing first the same way
    /// InsertBackgroundDatas does.
    /// </summary>
    public void InsertCategoryDatas(List<List<string>> datas)
    {

        dbManager.Execute("DELETE FROM DataCategory");


        foreach (List<string> data in datas)
        {
            DataCategory dc = new DataCategory(data);

            string sql = "INSERT INTO DataCategory (name, priority) VALUES (?, ?)";
            int affected = dbManager.Execute(sql, dc.name, dc.priority);
        }
    }

    /// <summary>
    /// Unlike the other inserts, this one does not clear DataPics. INSERT OR REPLACE overwrites any
    /// row whose key clashes with the new one, so pictures missing from datas stay. DataCatPicMap
    /// links are rebuilt only for the pictures passed in.
    /// </summary>
    public void InsertPicDatas(List<List<string>> datas)
    {




        DateTime startTime = DateTime.Now;

        List<DataCatPicMap> picCategorys = new List<DataCatPicMap>();

        foreach (List<string> data in datas)
        {
            DataPics dp = new DataPics(data);

            Debug.Log("pic_id"+dp.pic_id);

            // The category field holds several names joined by '|'. For example, "a|b" yields two
            // map rows, (pic_id, a) and (pic_id, b), and an empty category still yields one row
            // with an empty name.
            string[] cats = dp.category.Split(new char [] {'|'});
            foreach (string s in cats)
            {
                picCategorys.Add(new DataCatPicMap() {pic_id = dp.pic_id, category = s});
            }

            string sql = "INSERT OR REPLACE INTO DataPics (pic_id, type, category, tags, show, date, timestamp, is_safe) VALUES (?, ?, ?, ?, ?, ?, ?, ?)";
            int affected = dbManager.Execute(sql,  dp.pic_id, dp.type, dp.category, dp.tags, dp.show, dp.date, dp.timestamp, dp.is_safe);

            // Old links for this picture are deleted inside the loop while the new ones wait in
            // picCategorys. Inserting them only after the loop keeps a later delete from wiping
            // links just built. If datas repeats a pic_id, both sets of links are inserted.
            dbManager.Execute("DELETE FROM DataCatPicMap WHERE pic_id = ?", dp.pic_id);
        }

        // One batch insert writes all the links gathered above.
        dbManager.InsertAll(picCategorys);

        TimeSpan timeFromObj = DateTime.Now - startTime;

    }

    public void InsertPromoDatas(List<List<string>> datas)

    {

        dbManager.Execute("DELETE FROM DataPromo");


        foreach (List<string> data in datas)
        {
            DataPromo dp = new DataPromo(data);

            string sql = "INSERT INTO DataPromo (category, pic_id, priority, date, timestamp) VALUES (?, ?, ?, ?, ?)";
            int affected = dbManager.Execute(sql, dp.category, dp.pic_id, dp.priority, dp.date, dp.timestamp);
        }
    }



    public void InsertBannerDatas(List<List<string>> datas)

    {

        dbManager.Execute("DELETE FROM DataBanner");

        foreach (List<string> data in datas)
        {
            DataBanner banner = new DataBanner(data);

            string sql = "INSERT INTO DataBanner (banner_id, banner_type, banner_pic, banner_title, banner_desc, button_tag, button_pic, target_pics, target_date, timestamp) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
            int affected = dbManager.Execute(sql, banner.banner_id, banner.banner_type, banner.banner_pic, banner.banner_title, banner.banner_desc, banner.button_tag, banner.button_pic, banner.target_pics, banner.target_date, banner.timestamp);
        }
    }



    /// <summary>
    /// With several rows for the picture, the background that sorts first is returned; with none,
    /// the fixed string "ffffff" is returned.
    /// </summary>
    public string GetBackground(string pic_id)
    {
        List<DataBackground> datas = dbManager.Query<DataBackground>(
            "SELECT * FROM DataBackground WHERE DataBackground.pic_id = ? ORDER BY background ASC", pic_id);

        if (datas != null && datas.Count > 0) return datas[0].background;
        return "ffffff";
    }


    /// <summary>
    /// Returns categories in ascending priority; the list may be empty.
    /// </summary>
    public List<DataCategory> GetCategory()
    {
        return dbManager.Query<DataCategory>(
            "SELECT * FROM DataCategory ORDER BY priority ASC");
    }

    public List<DataPics> GetNewPics()
    {       
        // time is Unix seconds at today's UTC midnight: the date part of UtcNow minus the epoch.
        // If that midnight is T seconds, time is T all day long.
        DateTime utcOriginDt = new DateTime (1970, 1, 1);

        TimeSpan timeFromObj = DateTime.UtcNow.Date - utcOriginDt;
        int time = (int)timeFromObj.TotalSeconds;

        // The window is (time - 86400, time]: the previous UTC day without its opening second but
        // with today's midnight, newest pic_id first.
        return dbManager.Query<DataPics>(
        "SELECT * FROM DataPics WHERE DataPics.timestamp > ? AND DataPics.timestamp <= ? ORDER BY pic_id DESC", time - 86400, time);

    }

    /// <summary>
    /// Builds one category's list in three parts: its pictures from the previous UTC day, then its
    /// promoted pictures, then its older pictures.
    /// </summary>
    public List<DataPics> GetCategoryPics(string category)
    {
        DateTime utcOriginDt = new DateTime (1970, 1, 1);

        TimeSpan timeFromObj;

        timeFromObj = DateTime.UtcNow.Date - utcOriginDt;

        int time = (int)timeFromObj.TotalSeconds;

        // Category pictures with a timestamp in [time - 86400, time), newest pic_id first;
        // DISTINCT drops repeats caused by duplicate map rows.
        List<DataPics> datas1 = dbManager.Query<DataPics>(
            "SELECT distinct DataPics.* FROM DataCatPicMap, DataPics WHERE DataCatPicMap.category = ? AND DataCatPicMap.pic_id = DataPics.pic_id AND DataPics.timestamp >= ? And DataPics.timestamp < ? ORDER BY pic_id DESC", 
            category,
            time - 86400, time
        );

        // Promoted pictures for the category in promo priority order. Here the cut-off applies to
        // the promo row's timestamp, not to the picture's.
        List<DataPics> datas2 = dbManager.Query<DataPics> (
            "SELECT distinct DataPics.* FROM DataPromo, DataPics WHERE DataPromo.category = ? AND DataPromo.pic_id = DataPics.pic_id And DataPromo.timestamp < ? ORDER BY priority ASC",
            category,
            time - 86400
        );

        // Category pictures older than the start of the previous day.
        List<DataPics> datas3 = dbManager.Query<DataPics>(
            "SELECT distinct DataPics.* FROM DataCatPicMap, DataPics WHERE DataCatPicMap.category = ? AND DataCatPicMap.pic_id = DataPics.pic_id AND DataPics.timestamp < ? ORDER BY pic_id DESC",
            category,
            time - 86400
        );

        // Promoted pictures are removed from yesterday's and the older lists so each appears once,
        // in its promoted slot. Only the first older match is removed, which is enough because of the DISTINCT.
        for (int i = 0; i < datas2.Count; i ++)
        {
            datas1.RemoveAll(p => p.pic_id == datas2[i].pic_id);
            for (int j = 0; j < datas3.Count; j ++)
            {
                if (datas3[j].pic_id == datas2[i].pic_id)
                {
                    datas3.RemoveAt(j);
                    break;
                }
            }
        }

        // check repeat

        List<DataPics> datas = new List<DataPics>();

        // The order of these AddRange calls sets the display order: day list, then promotions,
        // then older pictures.
        datas.AddRange (datas1);
        datas.AddRange (datas2);
        datas.AddRange (datas3);


        return datas;
    }

    /// <summary>
    /// Same three-part layout over all pictures, except that the first list runs from today's
    /// midnight to now and promotions are capped at 16 and flagged.
    /// </summary>
    public List<DataPics> GetAllPics()
    {   

        DateTime utcOriginDt = new DateTime (1970, 1, 1);

        TimeSpan timeFromObj;

        // The day boundary is today's UTC midnight, as in the other queries.
        timeFromObj = DateTime.UtcNow.Date - utcOriginDt;

        // Current UTC moment in Unix seconds, the upper bound of the first list; time is its lower
        // bound.
        TimeSpan timeFromObj2 = DateTime.UtcNow - utcOriginDt;

        int time = (int)timeFromObj.TotalSeconds;

        int utcTimeNow = (int)timeFromObj2.TotalSeconds;

        string saftCondition = string.Empty;

        // When the WatchDog singleton's isDog is set, the older list keeps only rows with is_safe
        // = 1; the other two queries are not filtered.
        if (Singleton<WatchDog>.Instance.isDog)
        {
            saftCondition = "AND DataPics.is_safe = 1";
        }

        Debug.Log(string.Format("SELECT * FROM DataPics WHERE DataPics.timestamp >= {0} AND DataPics.timestamp <= {1} ORDER BY timestamp DESC, pic_id DESC", time, utcTimeNow));
        // Pictures from UTC midnight up to now. Rows with later timestamps are left out of every
        // list.
        List<DataPics> datas1 = dbManager.Query<DataPics>(
            "SELECT * FROM DataPics WHERE DataPics.timestamp >= ? AND DataPics.timestamp <= ? ORDER BY timestamp DESC, pic_id DESC", time, utcTimeNow);

        // Up to 16 promoted pictures whose own timestamp is before today's midnight, in promo
        // priority order.
        List<DataPics> datas2 = dbManager.Query<DataPics> (
            "SELECT distinct DataPics.* FROM DataPromo, DataPics WHERE DataPromo.pic_id = DataPics.pic_id AND DataPics.timestamp < ? ORDER BY priority ASC LIMIT 16",
            time
        );

        List<DataPics> datas3 = dbManager.Query<DataPics>(
            "SELECT * FROM DataPics WHERE DataPics.timestamp < ? " + saftCondition + " ORDER BY timestamp DESC, pic_id DESC",
            time
        );


        List<DataPics> datas = new List<DataPics>();

        for (int i = 0; i < datas2.Count; i ++)
        {
            // is_promo is set on the returned objects only; no SQL here writes it.
            datas2[i].is_promo = true;
            // Takes each promoted picture out of the older list so it shows only in its promoted
            // slot. The first list needs no pass, because promotions are older than midnight and
            // it starts there.
            for (int j = 0; j < datas3.Count; j ++)
            {
                if (datas3[j].pic_id == datas2[i].pic_id)
                {
                    datas3.RemoveAt(j);
                    break;
                }
            }
        }

        datas.AddRange (datas1);
        datas.AddRange (datas2);
        datas.AddRange (datas3);


        return datas;
    }

    /// <summary>
    /// Returns the newest banner batch: it finds the latest timestamp at or before today's
    /// midnight, then takes every banner with exactly that timestamp, by banner_id. Example:
    /// banners at T - 86400 and T - 172800 give only those at T - 86400. With no such banner the
    /// list is empty.
    /// </summary>
    public List<DataBanner> GetBanners()
    {
        List<DataBanner> datas = new List<DataBanner>();

        DateTime utcOriginDt = new DateTime (1970, 1, 1);
        TimeSpan timeFromObj;
        timeFromObj = DateTime.UtcNow.Date - utcOriginDt;
        int time = (int)timeFromObj.TotalSeconds;

        List<DataBanner> datas1 = dbManager.Query<DataBanner>(
            "SELECT * FROM DataBanner WHERE DataBanner.timestamp <= ? ORDER BY timestamp DESC",
            time
        );

        if (datas1 != null && datas1.Count > 0)
        {
            datas = dbManager.Query<DataBanner>(
                "SELECT * FROM DataBanner WHERE DataBanner.timestamp = ? ORDER BY banner_id ASC",
                datas1[0].timestamp
            );
        }

        return datas;
    }
    /// <summary>
    /// Resolves a '|'-joined list of pic_ids into pictures in the same order. Ids with no row are
    /// skipped, and null or empty input gives an empty list; for example "a|b" with only b stored
    /// returns [b].
    /// </summary>
    public List<DataPics> GetBannerTargetPics(string picsName)
    {
        List<DataPics> datas = new List<DataPics>();

        if (!string.IsNullOrEmpty (picsName))
        {
            string[] names = picsName.Split(new char[]{'|'});

            for (int i = 0; i < names.Length; i ++)
            {
                List<DataPics> datas1 = dbManager.Query<DataPics>(
                    "SELECT * FROM DataPics WHERE DataPics.pic_id = ?",
                    names[i]
                );

                if (datas1 != null && datas1.Count > 0)
                {
                    datas.Add (datas1[0]);
                }
            }
        }

        return datas;
    }

    /// <summary>
    /// Closes and then disposes the database connection before the base singleton cleanup runs.
    /// </summary>
    protected override void OnDestroy()
    {
        Debug.Log("<color=brown>DatabaseManager was Destroyed. Cleaning up...</color>");
        dbManager.Close();
        dbManager.Dispose();
        base.OnDestroy();
    }

}
