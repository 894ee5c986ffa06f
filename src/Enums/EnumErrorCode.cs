/*
 * Numeric result codes: 0 success and 1 warn, 1000 a general error, 1001 to 1043 specific
 * failures, 6001 to 6007 applet failures, and negative values decided on the client side.
 */
namespace LandaTix.Code.Enums
{
    public enum EnumErrorCode
    {
        /// <summary>
        /// success is 0, which is also the default of any unassigned EnumErrorCode field, so an
        /// unset result reads as success.
        /// </summary>
        success = 0,
        warn = 1,
        error = 1000,
        /// <summary>
        /// fail and failure are aliases of error, so 1000 has three names and Enum.ToString may
        /// return any of them; compare values, not names.
        /// </summary>
        fail = error,
        failure = error,

        param_error = 1001,
        server_error = 1002,
        account_expired = 1003,
        account_invalid = 1004,
        loginname_invalid = 1005,
        maxonline_error = 1006,
        password_error = 1007,
        clientpwd_error = 1008,
        client_offline = 1009,
        client_sid_error = 1010,
        visitorid_invalid = 1011,
        sessionid_invalid = 1012,
        authorize_error = 1013,
        ticks_error = 1014,
        page_error = 1015,
        limit_error = 1016,
        data_error = 1017,
        format_error = 1018,
        session_status_error = 1019,
        block_error = 1020,
        captcha_required = 1021,
        operatorname_invalid = 1022,
        captcha_error = 1023,
        form_error = 1024,
        session_not_exist = 1025,
        appidandsecret_error = 1026,
        appid_error = 1027,
        appid_group_hasdata = 1028,
        app_is_exist = 1029,
        operatorid_invalid = 1030,
        operator_status_error = 1031,
        batchsend_no_data = 1032,
        accessway_error = 1033,
        licenced_error = 1034,
        form_cancelled = 1035,
        cptid_invalid = 1036,
        timeout_error = 1037,//超时
        loginip_error = 1038,
        loginarea_error = 1039,
        //软件更新异常
        update_error = 1040,
        //用户账号被锁定
        pwdlocked_error = 1041,
        // 请求过多 流控限制
        ratelimit_error = 1042,

        /// <summary>
        /// Codes 1001 to 1043 have no gaps between them.
        /// </summary>
        client_forcedoffline = 1043,

        applet_temp_error = 6001,
        applet_temp_not_found = 6002,
        applet_access_token_error = 6003,
        applet_not_suppost = 6004,
        applet_app_error = 6005,
        applet_token_failed = 6006,
        applet_sessionkey_error = 6007,

        /// <summary>
        /// Client-side results, never sent by the server: no answer read yet, and no reply (network).
        /// </summary>
        DefaultError = -1,
        BadNetWork = -2,
    }
}
