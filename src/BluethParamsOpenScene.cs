/// <summary>
/// 指令：打开场景
/// </summary>
public class BluethParamsOpenScene : BluethParams
{
    /// <summary>
    /// 场景编号，0 为主菜单
    /// </summary>
    public int SceneId { get { return Data[0]; } }

    public BluethParamsOpenScene(int sceneId) : base(Command.OpenScene, sceneId)
    {
    }
}
