/*
 * Tracks a state number for each of three themes and saves the list through GameSaveData; state 2
 * marks the current theme.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataTheme : Singleton<DataTheme>
{
    List<int> dataThemes;
    const string DataThemeName = "DataThemeName";

    void Awake(){
        InitData();
    }
    void InitData(){
        dataThemes = Singleton<GameSaveData>.Instance.Load<List<int>>(DataThemeName);
        if (dataThemes == null) {
            dataThemes = new List<int> ();
            for (int i = 0; i < 3; i ++){
                dataThemes.Add(0);
            }
            // The first-run default is [2, 0, 0], so theme 0 starts as current.
            dataThemes[0] = 2;
            Save();
        }
    }

    void Save (){
        Singleton<GameSaveData>.Instance.Save<List<int>>(DataThemeName,dataThemes);
    }

    /// <summary>
    /// Returns the live list itself; changes made to it are not saved until a setter runs.
    /// </summary>
    public List<int> GetDataThemes(){
        return dataThemes;
    }

    /// <summary>
    /// Setting state 2 first turns every existing 2 into 1, so the chosen theme becomes the only
    /// current one. Example: [2, 1, 0] with SetDataTheme(2, 2) becomes [1, 1, 2]. An index outside
    /// 0..2 throws.
    /// </summary>
    public void SetDataTheme(int index, int state){
        if(state == 2){
            for (int i = 0; i < dataThemes.Count; i ++){
                if (dataThemes[i] == 2){
                    dataThemes[i] = 1;
                }
            }
        }
        dataThemes[index] = state;
        Save();
    }

    /// <summary>
    /// Returns the index of the first 2, or 0 if there is none.
    /// </summary>
    public int GetCurrentThemeId(){

        for (int i = 0; i < dataThemes.Count; i ++){
            if (dataThemes[i] == 2){
                return i;
            }
        }

        return 0;
    }

}
