/*
 * Tracks a fixed sequence of ten goals saved through GameSaveData, plus the index of the goal to
 * start with. Awake loads or creates the list, then points mCurrentTarget at the first unfinished
 * goal. CheckGameTargetOut counts progress only for that current goal. When the goal completes, it
 * saves the list and moves the start index to the next goal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DataGameTarget :  Singleton<DataGameTarget>
{
    public int mCurrentTargetIndex { get; set; }
    public DataGameTargetSave mCurrentTarget { get; set; }

    List<DataGameTargetSave> dataGameTarget;
    const string dataGameTargetName = "dataGameTargetName";

    int dataStartGameWith;
    const string dataStartGameWithName = "dataStartGameWithName";

    private void Awake()
    {
        InitData();
        UpdateCurrentTarget();
    }

    private void InitData()
    {
        dataGameTarget = GameSaveData.Instance.Load<List<DataGameTargetSave>>(dataGameTargetName);
        if (dataGameTarget == null)
        {
            dataGameTarget = new List<DataGameTargetSave>();
            // Titles and amounts are paired by position, and the loop below reads ten entries from
            // each; e.g. the first goal, "Bounce any ball", needs 100.
            String[] titles = new String[] {
                "Bounce  any  ball",
                "Touch  upgrade",
                "Use  stick  right  side",
                "Bounce  any  ball",
                "Touch  double",
                "Use  stick  left  side",
                "Upgrade  to  blue",
            "Bounce  any  ball",
                "Get  stars",
                "Upgrade  to  purple"};
            int[] target = new int[] {
            100,
            50,
            100,
            300,
            100,
            200,
            100,
            800,
            500,
            200,
            };//条件


            for (int i = 0; i < 10; i++)
            {
                DataGameTargetSave game = new DataGameTargetSave(titles[i], target[i]);


                dataGameTarget.Add(game);
            }

            SaveDataGameTarget();
        }

        // Whatever Load returns is written straight back, so the key exists after startup.
        dataStartGameWith = GameSaveData.Instance.Load<int>(dataStartGameWithName);
        SaveDataStartGameWith();
    }
    void SaveDataStartGameWith()
    {
       GameSaveData.Instance.Save<int>(dataStartGameWithName, dataStartGameWith);
    }

    public void SetStartGameWith(int index)
    {
        dataStartGameWith = index;
        SaveDataStartGameWith();
    }
    public int GetStartGameWith()
    {
        return dataStartGameWith;
    }


    void SaveDataGameTarget()
    {
        GameSaveData.Instance.Save<List<DataGameTargetSave>>(dataGameTargetName, dataGameTarget);
    }

    /// <summary>
    /// Progress from CheckGameTargetOut before a goal completes stays only in memory until this
    /// runs.
    /// </summary>
    public void UpdateGameTargetProgress()
    {
        SaveDataGameTarget();
    }

    /// <summary>
    /// Returns the live list, so changes made by callers are persisted by the next save.
    /// </summary>
    public List<DataGameTargetSave> GetDataGameTarget()
    {
        return dataGameTarget;
    }

    public void UpdateCurrentTarget()
    {
        // Picks the first unfinished goal in list order; if all are finished, the index stays -1
        // and the target stays null.
        mCurrentTargetIndex = -1;
        mCurrentTarget = null;
        for (int i = 0; i < dataGameTarget.Count; i++)
        {
            if(!dataGameTarget[i].finished)
            {
                mCurrentTargetIndex = i;
                mCurrentTarget = dataGameTarget[i];
                break;
            }
        }
    }

    public void CheckGameTargetOut(int index)
    {
        // Events for any other goal are ignored.
        if (index != mCurrentTargetIndex)
            return;

        if(!mCurrentTarget.finished)
        {
            // Adds one per call. With a target of 100, the hundredth call caps currentAmount,
            // marks the goal finished and sets the start index to index+1. The current goal is not
            // advanced here; UpdateCurrentTarget must run to select the next one.
            mCurrentTarget.currentAmount++;
            if(mCurrentTarget.currentAmount  >= mCurrentTarget.targetAmount)
            {
                mCurrentTarget.currentAmount = mCurrentTarget.targetAmount;
                mCurrentTarget.finished = true;
                dataStartGameWith = index + 1;
                SaveDataGameTarget();
                SaveDataStartGameWith();
            }
        }
    }
}

public class DataGameTargetSave
{
    public String targetDesc;
    public int currentAmount; //当前数值
    public int targetAmount; //目标数值
    public bool finished = false; ///是否完成目标

    public DataGameTargetSave(string targetDesc, int target)
    {
        this.targetDesc = targetDesc;
        this.currentAmount = 0;
        this.targetAmount = target;
        finished = false;
    }

}
