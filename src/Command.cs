/// <summary>
/// 头显指令类型，数值即数据包头中的指令号
/// </summary>
public enum Command
{
    //心跳
    Heart = 1,
    //确定
    OK = 2,
    //取消
    Cancel = 3,
    //下一个
    Next = 4,
    //上一个
    Last = 5,
    //关闭连接
    Close = 6,
    //增加
    Add = 7,
    //减少
    Reduce = 8,
    //切换眼睛
    ChangeEye_CL = 9,
    //看不见
    NotSee_CL = 10,
    //打开场景
    OpenScene = 11,
    //切换图片
    ChangeImage = 12,
    //距离
    Distance = 13,
    //同步坐标
    SyncPoint = 14,
    //同步旋转
    SyncRotate = 15,
    //立体视图片
    SetLitiImage = 16,
    //视觉轮廓
    SetOutLine = 17,
    //头显发来的注视点
    KONGZHI_POINT = 18
}
