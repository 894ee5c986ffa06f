/*
 * Turns numeric codes and ids from customer and work-order records into display text for JSMain.
 * Customer state, access channel, level and work-order type codes go through fixed switch tables
 * to language keys read with MultiLanguages.getLanguage. Operator, operator group and carbon-copy
 * ids are resolved through SettingCacheManager lookups. Each method returns an empty string rather
 * than null when a code is unknown or nothing is found, so callers can use the result directly.
 * The methods keep no state of their own, and the last one only forwards a call to parentForm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using System.Web;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

using Mi.UI;

using LandaTix.Code.Common;
using LandaTix.Code.Models;

namespace LandaTix.Code.JSObjects.Main
{
    public partial class JSMain
    {
        /// <summary>
        /// 获取客户状态
        /// </summary>
        /// <param name="stateid">状态ID</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetStateName(int stateid)
        {
            
            int t = stateid;
            int sStateId = t;
            string strName = "";
            // Codes 0 to 4 each select one language key, and the order is not numeric: 0 uses
            // GMC032 while 1 to 3 use GMC029 to GMC031. For example, stateid 4 returns the text
            // for GMC017.
            switch (sStateId)
            {
                case 0:
                    {
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC032");

                        break;
                    }
                case 1:
                    {
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC029");

                        break;
                    }
                case 2:
                    {
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC030");

                        break;
                    }
                case 3:
                    {
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC031");

                        break;
                    }
                case 4:
                    {
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC017");

                        break;
                    }
                // Any other value, including negative numbers, gives "" instead of an error, so an
                // unknown state simply shows as blank.
                default:
                    {
                        strName = "";

                        break;
                    }
            }

            return strName;
        }

        /// <summary>
        /// 获取访问渠道
        /// </summary>
        /// <param name="accessway">渠道ID</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAccesswayName(int accessway)
        {
            
            int t = accessway;
            int sAccessway = t;
            string strName = "";
            // Codes 1 to 6 build their text from two keys joined by a hyphen: a prefix key and a
            // channel key.
            switch (sAccessway)
            {
                case 1:
                    {
                        // For example, accessway 1 yields text(GMC124) + "-" + text(GMC120).
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC124") + "-" + MultiLanguages.getLanguage("MICHATCLIENT_GMC120");

                        break;
                    }
                case 2:
                    {
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC124") + "-" + MultiLanguages.getLanguage("MICHATCLIENT_GMC121");

                        break;
                    }
                case 3:
                    {
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC124") + "-" + MultiLanguages.getLanguage("MICHATCLIENT_GMC122");

                        break;
                    }
                case 4:
                    {
                        // Code 4 is the only hyphenated case whose prefix comes from GMC125 rather
                        // than GMC124.
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC125") + "-" + MultiLanguages.getLanguage("MICHATCLIENT_GMC123");

                        break;
                    }
                case 5:
                    {
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC124") + "-" + MultiLanguages.getLanguage("MICHATCLIENT_GMC161");

                        break;
                    }
                case 6:
                    {
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC124") + "-" + MultiLanguages.getLanguage("MICHATCLIENT_GMC162");

                        break;
                    }
                // Codes 7 to 11 use a single key, with no prefix and no hyphen.
                case 7:
                    {
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC126");

                        break;
                    }
                case 8:
                    {
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC127");

                        break;
                    }
                case 9:
                    {
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC128");

                        break;
                    }
                case 10:
                    {
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC129");

                        break;
                    }
                case 11:
                    {
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC177");

                        break;
                    }
                // Values outside 1 to 11, including 0, return "".
                default:
                    {
                        strName = "";

                        break;
                    }
            }

            return strName;
        }

        /// <summary>
        /// 获取级别名称
        /// </summary>
        /// <param name="level">级别ID</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLevelName(int level)
        {
            
            int l = level;
            int sLevel = l;
            string strName = "";
            // Only levels 0 to 3 have names, taken from the consecutive keys GMC038 to GMC041;
            // every other level returns "".
            switch (sLevel)
            {
                case 0:
                    {
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC038");

                        break;
                    }
                case 1:
                    {
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC039");

                        break;
                    }
                case 2:
                    {
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC040");

                        break;
                    }
                case 3:
                    {
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC041");

                        break;
                    }
                default:
                    {
                        strName = "";

                        break;
                    }
            }

            return strName;
        }

        /// <summary>
        /// 获取客服名称
        /// </summary>
        /// <param name="opid">客服ID</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetOperatorName(int opid)
        {
            string name = "";
            // Id 0 is treated as no operator and returns "" without any lookup. A non-zero id that
            // matches no operator also returns "".
            if (opid != 0)
            {
                // Matches the operator whose numeric id equals opid.
                OperatorItem oItem = SettingCacheManager.GetOperatorItem(d => d.id == opid);
                if (oItem != null)
                {
                    name = oItem.operatorname;
                }
            }

            return name;
        }

        /// <summary>
        /// 获取分组名称
        /// </summary>
        /// <param name="groupid">分组ID</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetOperatorGroupName(int groupid)
        {
            string name = "";
            // Unlike GetOperatorName, group id 0 is not handled separately. It is passed to the
            // lookup, and the result depends only on whether that lookup returns an item.
            OperatorGroupItem item = SettingCacheManager.GetOperatorGroupItem(groupid);
            if (item != null)
            {
                name = item.name;
            }

            return name;
        }

        /// <summary>
        /// 获取抄送的客服名称
        /// </summary>
        /// <param name="ccid"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCCName(string ccid)
        {
            string name = "";
            // A null or empty ccid returns "" and skips all lookups.
            if (!String.IsNullOrEmpty(ccid))
            {
                // Splits on commas only and does no trimming. An entry such as " 5" therefore
                // never equals the text "5" and is skipped. Empty entries, for example from ",,",
                // never match either, because an int's ToString is never empty.
                string[] ccids = ccid.Split(new char[] { ',' });
                List<string> namelist = new List<string>();
                for (int i = 0; i < ccids.Length; i++)
                {
                    // Matches on the operator id written as text. Ids
                    // that find no operator are skipped, so the result can hold fewer names than
                    // the input.
                    OperatorItem oItem = SettingCacheManager.GetOperatorItem(d => d.id.ToString() == ccids[i]);
                    if (oItem != null)
                    {
                        namelist.Add(oItem.operatorname);
                    }
                }

                // Names are joined in input order with a comma. For example, "3,99,7" where 99
                // matches no operator gives "name3,name7". If no id matches, the result is "".
                name = String.Join(",", namelist);
            }

            return name;
        }

        /// <summary>
        /// 获取工单类型
        /// </summary>
        /// <param name="msgtype"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetWorkOrderMsgType(int msgtype)
        {
            
            int t = msgtype;
            int sMsgType = t;
            string strName = "";
            // Work-order type codes start at 9. Only 9 to 12 map to keys GMC045 to GMC048, and 0
            // to 8 or any other value return "".
            switch (sMsgType)
            {
                case 9:
                    {
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC045");

                        break;
                    }
                case 10:
                    {
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC046");

                        break;
                    }
                case 11:
                    {
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC047");

                        break;
                    }
                case 12:
                    {
                        strName = MultiLanguages.getLanguage("MICHATCLIENT_GMC048");

                        break;
                    }
                default:
                    {
                        strName = "";

                        break;
                    }
            }

            return strName;
        }

        /// <summary>
        /// 父窗体显示客户资料
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowParentCustForm()
        {
            // Forwards to the parent form with the fixed arguments 0, 0 and -1, whose meaning is
            // decided by ShowCustForm.
            parentForm.ShowCustForm(0, 0, -1);
        }
    }
}
