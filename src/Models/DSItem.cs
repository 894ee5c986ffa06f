using System;

namespace LandaTix.Code.Models
{
    /// <summary>
    /// 分布式服务器信息: the servers an account is served by, as the DS lookup returns them and
    /// DS.db caches them (table ds, keyed by the account id a).
    /// </summary>
    public class DSItem
    {
        public long a { get; set; }                 //企业ID
        public string host { get; set; }            //服务器
        public string clienthost { get; set; }      //客户端服务器
        public string statichost { get; set; }      //静态文件服务器
        public string apihost { get; set; }         //接口服务器
        public string updateurl { get; set; }       //升级URL
        public int ssl { get; set; }                //1:https
        public DateTime createtime { get; set; }    //缓存时间
    }
}
