/*
 * Keeps persistent play and win counts and a rated flag, loaded in Awake through GameSaveData
 * under one key and saved again after every change. If loading throws or returns null, a zeroed
 * record is created and saved at once.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class DataStatistics : Singleton<DataStatistics>
{

    class DataStatisticsSave
    {
        public bool isRated { get; set; }

        public int playtimes { get; set; }

        public int wintimes { get; set; }

        public DataStatisticsSave()
        {
            isRated = false;
            playtimes = 0;
            wintimes = 0;
        }
    }

    const string keyData = "DataStatistics";
    DataStatisticsSave dataSave;

    public int playTimes { get { return dataSave.playtimes; } }
    public int winTimes { get { return dataSave.wintimes; } }
    public bool isRated { get { return dataSave.isRated; } }

    private void Awake()
    {
        InitData();
    }

    private void InitData()
    {
        try
        {
            dataSave = Singleton<GameSaveData>.Instance.Load<DataStatisticsSave>(keyData);
        }
        catch (Exception e)
        {
            Debug.Log("InitData exception = " + e.Message);
        }
        // A failed load leaves dataSave null, so both a thrown exception and a missing save reach
        // this branch.
        if (dataSave == null)
        {
            dataSave = new DataStatisticsSave();
            Save();
        }
    }

    private void Save()
    {
        Singleton<GameSaveData>.Instance.Save(keyData, dataSave);
    }

    public bool IsFirstPlay()
    {
        // True only after the first StartGame raises playtimes from 0 to 1; a second call makes it
        // false.
        return playTimes == 1;
    }

    public bool IsFirstWin()
    {
        return winTimes == 1;
    }

    public void SetRated()
    {
        dataSave.isRated = true;
        Save();
    }

    public void StartGame()
    {
        dataSave.playtimes++;
        Save();
    }

    public void WinBattle()
    {
        dataSave.wintimes++;
        Save();
    }
}
