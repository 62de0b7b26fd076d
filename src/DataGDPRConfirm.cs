/*
 * Persists two GDPR flags through GameSaveData under one key. Awake loads them or creates defaults
 * and saves at once, and each setter writes its change back immediately.
 */
using UnityEngine;

public class DataGDPRConfirm : Singleton<DataGDPRConfirm> {



    GDPRConfirm gdprConfirm;
    const string GDPRConfirmName = "GDPRConfirm";

    void Awake() {

        Init();
    }

    private void Init() {

        gdprConfirm = GameSaveData.Instance.Load<GDPRConfirm>(GDPRConfirmName);

        if (gdprConfirm == null) {
            gdprConfirm = new GDPRConfirm();
        }

        // Writes even when nothing changed, so a record exists after startup.
        Save();
    }

    private void Save() {
        GameSaveData.Instance.Save<GDPRConfirm>(GDPRConfirmName, gdprConfirm);
    }

    public bool GetGDPRFirstShow() {
        return gdprConfirm.firstShow;
    }

    public void SetGDPRFirstShow(bool first) {
        gdprConfirm.firstShow = first;
        Save();
    }

    public bool GetGDPRAgreeState() {
        return gdprConfirm.agree;
    }

    public void SetGDPRAgreeState(bool agree) {
        gdprConfirm.agree = agree;
        Save();
    }


}

public class GDPRConfirm {
    public bool firstShow;
    public bool agree;

    /// <summary>
    /// New records start with both flags true, so a player with no saved record counts as having
    /// agreed.
    /// </summary>
    public GDPRConfirm() {
        //第一次出现新手指引位置标识
        firstShow = true;
        agree = true; ///默认状态下，已经同意了
    }
}
