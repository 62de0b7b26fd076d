/*
 * Keeps the coin count and best score in one object saved as JSON through GameSaveData. Awake
 * loads it, and each change is saved at once.
 */
using UnityEngine;


public class DataUserSave{
    //数据存储
    public int coins;//金币
    public int bestScore;//最好成绩

    public DataUserSave(){
        coins = 0;
        bestScore = 0;
    }
}


public class DataUser : Singleton<DataUser> {
    DataUserSave dataUserSave;
    const string DataUserSaveName = "DataUserSave";



    void Awake(){
        Init();
    }

    /// <summary>
    /// Saves even when the data was loaded, so the key always exists after Init.
    /// </summary>
    public void Init (){
        dataUserSave = Singleton<GameSaveData>.Instance.Load<DataUserSave>(DataUserSaveName);
        if (dataUserSave == null){
            dataUserSave = new DataUserSave();
        }
        Save();
    }

    void Save (){
        Singleton<GameSaveData>.Instance.Save<DataUserSave>(DataUserSaveName,dataUserSave);
    }

    public void AddCoin(){
        dataUserSave.coins ++;
        Save();
    }

    public void AddCoins(int num){
        dataUserSave.coins += num;
        Save();
    }

    /// <summary>
    /// There is no floor, so subtracting more than the balance leaves coins negative.
    /// </summary>
    public void ReduceCoins(int num){
        dataUserSave.coins -= num;
        Save();
    }

    /// <summary>
    /// Only a higher score replaces the best; an equal or lower score leaves it, though the data is
    /// still saved.
    /// </summary>
    public void SetBestScore(int score){
        if (score > dataUserSave.bestScore){
            dataUserSave.bestScore = score;
        }
        Save();
    }

    public DataUserSave GetDataUser(){
        return dataUserSave;
    }
}
