/*
 * Forwards each call to a Weapp command over a service: each public method takes strings from its
 * caller and passes them on, unparsed, as one Service.Cmd sent through temp.App.wsService. Each
 * method follows the same steps inside a delegate handed to Config.MainFrame.Invoke. It reads the
 * main frame's MainFrmBrowserCtrl, builds a Cmd named for the operation, marks it as going from
 * MainFrame to Weapp, puts the raw string in Content and passes cmd.ToCommand() to
 * wsService.Service. Methods that take a callback store its name on CallbackFun, while the
 * single-param methods (auto-param update, mass and push) leave it unset. No method returns a
 * value or checks its input.
 */
using System;
using CefSharp;
using LandaTix.Code.JSObjects.Common;
using System.Runtime.CompilerServices;
using LandaTix.Code.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Web;
using CefSharp.WinForms;

namespace LandaTix.Code.JSObjects.Settings
{
    public partial class JSSettings
    {
        #region 素材

        #region 删除素材

        /// <summary>
        /// Sends weappDelMedia with json as its payload. The callback string is only stored on the
        /// command as a name and is never invoked here, so how a result comes back depends on the
        /// service, not on this method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappDelMedia(string callback, string json)
        {
            // The whole build-and-send runs in the delegate passed to Config.MainFrame.Invoke
            // rather than inline; new methods in this file follow the same wrapping so every Cmd
            // is built the same way.
            Config.MainFrame.Invoke(new Action(() =>
            {
                // The browser control is read fresh on every call and never cached, so a replaced
                // MainFrmBrowserCtrl is used from the next call on; if it is null, the temp.App
                // access below throws inside the delegate.
                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;
                // The command name is a string literal that nothing here maps or checks, so a typo
                // is sent as is; it has to match the name the Weapp side handles.
                Service.Cmd cmd = new Common.Service.Cmd("weappDelMedia");
                // Source and Target set the direction MainFrame to Weapp, the same pair that every
                // method in this file uses.
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                // json is stored unchanged, with no parsing or validation, so null, empty or
                // malformed text reaches the service exactly as the caller gave it.
                cmd.Content = json;
                cmd.CallbackFun = callback;

                // Sending the converted command is the method's only effect; nothing is returned,
                // so the caller learns nothing about success or failure from this call.
                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion

        #region 根据组id 更新用户
        /// <summary>
        /// Same steps as weappDelMedia under the name weappUpdateByGroupid; the group id and user
        /// fields live inside json, which this method never reads.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappUpdateByGroupid(string callback, string json)
        {
            Config.MainFrame.Invoke(new Action(() =>
            {
               
                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;
                Service.Cmd cmd = new Common.Service.Cmd("weappUpdateByGroupid");
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                // Whatever structure the group update needs is up to the caller's json; a missing
                // group id is not caught here.
                cmd.Content = json;
                cmd.CallbackFun = callback;

                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion

        #region 粉丝
        /// <summary>
        /// Sends weappFans with the caller's json and callback name, same steps as the methods
        /// above.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappFans(string callback, string json)
        {
            Config.MainFrame.Invoke(new Action(() =>
            {
                
                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;
                Service.Cmd cmd = new Common.Service.Cmd("weappFans");
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                cmd.Content = json;
                cmd.CallbackFun = callback;

                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion

        #region 移动粉丝
        /// <summary>
        /// Sends weappMoveWxTag; which fans move and to which tag is decided entirely by the json
        /// payload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappMoveWxTag(string callback, string json)
        {
            Config.MainFrame.Invoke(new Action(() =>
            {
                
                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;
                Service.Cmd cmd = new Common.Service.Cmd("weappMoveWxTag");
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                cmd.Content = json;
                cmd.CallbackFun = callback;

                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion



        #region 批量修改备注
        /// <summary>
        /// Sends weappBatchUpdByOwner for a batch change; the size of the batch is whatever json
        /// holds, and no limit is applied here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappBatchUpdByOwner(string callback, string json)
        {
            Config.MainFrame.Invoke(new Action(() =>
            {
                
                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;
                Service.Cmd cmd = new Common.Service.Cmd("weappBatchUpdByOwner");
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                cmd.Content = json;
                cmd.CallbackFun = callback;

                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion

        #region 用户打tag
        /// <summary>
        /// Sends weappUpdByRemark with the caller's json and callback name; note that the command
        /// name, not the region title, is what the Weapp side receives.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappUpdByRemark(string callback, string json)
        {
            Config.MainFrame.Invoke(new Action(() =>
            {
                
                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;
                Service.Cmd cmd = new Common.Service.Cmd("weappUpdByRemark");
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                cmd.Content = json;
                cmd.CallbackFun = callback;

                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion

        #region 图文详情
        /// <summary>
        /// Sends weappReply with json as the payload and the callback name attached.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappReply(string callback, string json)
        {
            Config.MainFrame.Invoke(new Action(() =>
            {
                
                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;
                Service.Cmd cmd = new Common.Service.Cmd("weappReply");
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                cmd.Content = json;
                cmd.CallbackFun = callback;

                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion

        #region 获取标签
        /// <summary>
        /// Sends weappGetTag; any tags that come back arrive through the service, not as a return
        /// value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappGetTag(string callback, string json)
        {
            Config.MainFrame.Invoke(new Action(() =>
            {
                
                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;
                Service.Cmd cmd = new Common.Service.Cmd("weappGetTag");
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                cmd.Content = json;
                cmd.CallbackFun = callback;

                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion

        #region 微信标签管理
        #region 添加标签
        /// <summary>
        /// Sends weappAddTag, the first of three tag methods that differ only in command name;
        /// duplicate tag names are not checked here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappAddTag(string callback, string json)
        {
            Config.MainFrame.Invoke(new Action(() =>
            {
               
                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;
                Service.Cmd cmd = new Common.Service.Cmd("weappAddTag");
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                cmd.Content = json;
                cmd.CallbackFun = callback;

                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion
        #region 修改标签
        /// <summary>
        /// Sends weappUpdTag, same steps as weappAddTag.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappUpdTag(string callback, string json)
        {
            Config.MainFrame.Invoke(new Action(() =>
            {
                
                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;
                Service.Cmd cmd = new Common.Service.Cmd("weappUpdTag");
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                cmd.Content = json;
                cmd.CallbackFun = callback;

                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion
        #region 删除标签
        /// <summary>
        /// Sends weappDelTag, same steps as weappAddTag; an id that does not exist is passed on
        /// without any check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappDelTag(string callback, string json)
        {
            Config.MainFrame.Invoke(new Action(() =>
            {
                
                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;
                Service.Cmd cmd = new Common.Service.Cmd("weappDelTag");
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                cmd.Content = json;
                cmd.CallbackFun = callback;

                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion
        #endregion
        #region 自动参数管理
        #region 加载信息
        /// <summary>
        /// Sends weappAutoParamLoad with a callback attached, the loading half of the auto-param
        /// pair.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappAutoParamLoad(string callback, string json)
        {
            Config.MainFrame.Invoke(new Action(() =>
            {
                
                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;
                Service.Cmd cmd = new Common.Service.Cmd("weappAutoParamLoad");
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                cmd.Content = json;
                cmd.CallbackFun = callback;

                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion
        #region 更新信息
        /// <summary>
        /// The updating half of the auto-param pair takes no callback, so CallbackFun is never
        /// assigned and the command leaves with whatever default Cmd gives that field.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappAutoParamUpd(string json)
        {
            Config.MainFrame.Invoke(new Action(() =>
            {
                
                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;
                Service.Cmd cmd = new Common.Service.Cmd("weappAutoParamUpd");
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                // Only Content is filled after the direction; there is no callback assignment to
                // keep in step with a parameter.
                cmd.Content = json;

                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion
        #endregion

        #region 自动回复关键字

        #region 获得关键字

        /// <summary>
        /// The bridge name differs from the command it sends: it builds
        /// Service.Cmds.weappFetchKeyWordReply, so renaming this method does not change what the
        /// Weapp side receives.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void loadKeywordsReply(string callback, string param)
        {
            Config.MainFrame.Invoke(new Action(() =>
            {
                

                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;

                // A Service.Cmds member is used here instead of a literal, unlike the keyword add,
                // update and delete methods below.
                Service.Cmd cmd = new Common.Service.Cmd(Service.Cmds.weappFetchKeyWordReply);
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                // The parameter is called param rather than json but is stored in Content the same
                // way, unchanged.
                cmd.Content = param;
                cmd.CallbackFun = callback;

                temp.App.wsService.Service(cmd.ToCommand());
            }));
        }
        #endregion
        #region 增加关键字
        /// <summary>
        /// Sends weappAddKeyWord with json and the callback name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappAddKeyWord(string callback, string json)
        {
            Config.MainFrame.Invoke(new Action(() =>
            {
                

                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;

                Service.Cmd cmd = new Common.Service.Cmd("weappAddKeyWord");
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                cmd.Content = json;
                cmd.CallbackFun = callback;

                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion
        #region 修改关键字
        /// <summary>
        /// Sends weappUpdKeyWord, same steps as weappAddKeyWord.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappUpdKeyWord(string callback, string json)
        {
            Config.MainFrame.Invoke(new Action(() =>
            {
                
                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;
                Service.Cmd cmd = new Common.Service.Cmd("weappUpdKeyWord");
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                cmd.Content = json;
                cmd.CallbackFun = callback;

                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion
        #region 删除关键字
        /// <summary>
        /// Sends weappDelKeyWord, same steps as weappAddKeyWord.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappDelKeyWord(string callback, string json)
        {
            Config.MainFrame.Invoke(new Action(() =>
            {
                
                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;
                Service.Cmd cmd = new Common.Service.Cmd("weappDelKeyWord");
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                cmd.Content = json;
                cmd.CallbackFun = callback;

                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion
        #endregion

        #region 群发

        #region 读取群发
        /// <summary>
        /// weappMassReady 载入群发
        /// </summary>
        /// <param name="param"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappMassReady(string param)
        {

            // This method and every mass and push method after it take only param, so no callback
            // name travels with the command and CallbackFun stays at its default.
            Config.MainFrame.Invoke(new Action(() =>
            {

                
                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;

                // The command name comes from Service.Cmds, as with the other mass methods, so
                // name changes belong in that constant set.
                Service.Cmd cmd = new Common.Service.Cmd(Service.Cmds.weappMassReady);
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                // param is sent unchanged; an empty string is passed on as empty content, not
                // rejected.
                cmd.Content = param;
                

                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion

        #region 获取
        /// <summary>
        /// Sends Service.Cmds.weappGetMass with param as content and no callback.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappGetMass(string param)
        {
            Config.MainFrame.Invoke(new Action(() =>
            {
                
                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;

                Service.Cmd cmd = new Common.Service.Cmd(Service.Cmds.weappGetMass);
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                cmd.Content = param;

                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion

        #region 获取详细信息
        /// <summary>
        /// Sends Service.Cmds.weappLoadMassDetail; which record is loaded is defined only by param.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappLoadMassDetail(string param)
        {
            Config.MainFrame.Invoke(new Action(() =>
            {
                
                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;

                Service.Cmd cmd = new Common.Service.Cmd(Service.Cmds.weappLoadMassDetail);
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                cmd.Content = param;

                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion

        #region 删除
        /// <summary>
        /// Sends Service.Cmds.weappDelMass; nothing here asks for confirmation or checks that the
        /// record exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappDelMass(string param)
        {
            Config.MainFrame.Invoke(new Action(() =>
            {
                
                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;
                Service.Cmd cmd = new Common.Service.Cmd(Service.Cmds.weappDelMass);
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                cmd.Content = param;

                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion

        #region 群发
        /// <summary>
        /// Sends Service.Cmds.weappAddMassSend with param as the message payload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappAddMassSend(string param)
        {
            Config.MainFrame.Invoke(new Action(() =>
            {
                
                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;
                Service.Cmd cmd = new Common.Service.Cmd(Service.Cmds.weappAddMassSend);
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                cmd.Content = param;

                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion

        #region 更新群发消息
        /// <summary>
        /// Sends Service.Cmds.weappUpdateMassSend, same steps as weappAddMassSend.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappUpdateMassSend(string param)
        {
            Config.MainFrame.Invoke(new Action(() =>
            {
                

                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;
                Service.Cmd cmd = new Common.Service.Cmd(Service.Cmds.weappUpdateMassSend);
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                cmd.Content = param;

                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion

        #endregion

        #region 推送信息
        #region 载入已经推送信息
        /// <summary>
        /// 载入已经推送信息
        /// </summary>
        /// <param name="param"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappGetPush(string param)
        {
            // Sends Service.Cmds.weappGetPush with param as content and no callback, same steps as
            // the mass methods.
            Config.MainFrame.Invoke(new Action(() =>
            {
                

                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;

                Service.Cmd cmd = new Common.Service.Cmd(Service.Cmds.weappGetPush);
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                cmd.Content = param;

                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion
        #region 删除已经推送信息
        /// <summary>
        /// 删除已经推送信息
        /// </summary>
        /// <param name="param"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappDelPush(string param)
        {
            // Sends Service.Cmds.weappDelPush; param alone decides what is removed.
            Config.MainFrame.Invoke(new Action(() =>
            {
                
                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;

                Service.Cmd cmd = new Common.Service.Cmd(Service.Cmds.weappDelPush);
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                cmd.Content = param;

                temp.App.wsService.Service(cmd.ToCommand());
            }));
        }
        #endregion

        #region 发送
        /// <summary>
        /// 发送
        /// </summary>
        /// <param name="param"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void weappAddPushSend(string param)
        {
            // Sends Service.Cmds.weappAddPushSend, the last command in this file, built and sent
            // with the same steps as the methods above.
            Config.MainFrame.Invoke(new Action(() =>
            {
                

                MainFrmBrowserCtrl temp = Config.MainFrame.MainFrmBrowserCtrl;
                Service.Cmd cmd = new Common.Service.Cmd(Service.Cmds.weappAddPushSend);
                cmd.Source = Service.Source.MainFrame;
                cmd.Target = Service.Source.Weapp;
                cmd.Content = param;

                temp.App.wsService.Service(cmd.ToCommand());

            }));
        }
        #endregion
        #endregion

        #endregion
    }
}
