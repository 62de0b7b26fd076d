/*
 * Saved state of one level: name, type, completion flag and two colour id lists. The constructor
 * leaves both lists null, so they must be assigned before use.
 */
using System.Collections.Generic;
using UnityEngine;

public class DataLevelSave {
	///当前关卡文件的名字
	public string fileName;

    ///当前关卡的类型
    public Define.LevelType levelType;

    ///判断当前关卡是否有完成
    public bool levelFinished;

    ///用图片的id来表示染色区
    public List<int> levelTargetColorIds;

    ///当前颜色数据
    public List<int> levelCurrentColorIds;

    public DataLevelSave(string name, Define.LevelType type) {
        fileName = name;
        levelType = type;
        levelFinished = false;
    }

}
