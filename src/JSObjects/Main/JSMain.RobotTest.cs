/*
 * Backs the robot test page. robotTestSend forwards a test message to the robot after pointing the
 * test manager's answer handler at this object's _TestHandle. robotTestInit reports the test group
 * id and name held in fields.
 */
using CefSharp;
using LandaTix.Manager;
using NPOI.OpenXmlFormats;
using NPOI.SS.Formula.Functions;
using NPOI.XSSF.UserModel;
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace LandaTix.Code.JSObjects.Main
{
    /// <summary>
    /// 机器人测试相关
    /// </summary>
    public partial class JSMain
    {

        #region 机器人测试接口
        /// <summary>
        /// 发送测试消息给机器人
        /// </summary>
        public void robotTestSend(IJavascriptCallback callback, string param)
        {
            if (callback == null) return;
            if (!callback.CanExecute) return;
            Task.Run(() => {
                // The handler is set before each send so the answer goes to _TestHandle; this
                // method itself never calls the callback.
                RobotTestManager.GetInstance().testAnswerMsgReceive = this._TestHandle;
                RobotTestManager.GetInstance().sendMsgToRobotToGetAnswer(param);
            });
        }
        #endregion

        #region 机器人测试页面初始化
        /// <summary>
        /// 机器人测试页面初始化
        /// </summary>
        public void robotTestInit(IJavascriptCallback callback)
        {
            if (callback == null) return;
            if (!callback.CanExecute) return;
            Task.Run(() => {
                JObject rspJobj = new JObject();
                rspJobj["success"] = true;
                rspJobj["groupValue"] = this._TestGroupId;
                rspJobj["groupName"] = this._TestGroupName;
                callback.ExecuteAsync(rspJobj.ToString());
            });
        }

        #endregion

    }

}
