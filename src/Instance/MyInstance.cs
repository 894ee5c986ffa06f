using MiChat.BLL;

namespace LandaTix.Code.Instance
{
    /// <summary>
    /// 服务实例: the robot pages' services and the login they run for.
    /// </summary>
    public static class MyInstance
    {
        public static readonly RobotCategoryLogicService RobotCategoryLogicService = new RobotCategoryLogicService();

        public static readonly RottoConsultationDBSettingLogicService RottoConsultationDBSettingLogicService = new RottoConsultationDBSettingLogicService();

        public static readonly MyContext Context = new MyContext();
    }
}
