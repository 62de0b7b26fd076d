using UnityEngine;
using UnityEngine.UI;


public class Define
{

	#region 游戏相关

	/// <summary>
	/// Members number from 0 in declaration order, so inserting one shifts the values after it.
	/// </summary>
	public enum PlayType{
		click, //点击
		scrawl //涂鸦
	}

	public enum LevelType{
		normal, //正常普通
		video, //视频
		pay //付费
	}

	public enum ImageType{
		home,//主页试玩
		level, //关卡
        myWork, //个人作品
	}

	public enum DeviceType{
		phone,
		unity
	}

    #endregion

}
