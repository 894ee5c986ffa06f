using System.Collections.Generic;

namespace MiChat.Model.API
{
    /// <summary>
    /// 机器人智能设置: each setting's name and value, as the server keeps them.
    /// </summary>
    public class DBSessionAPI : Dictionary<string, string>
    {
    }
}
