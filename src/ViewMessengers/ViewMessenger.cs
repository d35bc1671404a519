/*
 * Holds the string tokens that pair senders and receivers on the MVVM Light messenger. A message
 * reaches a Register call only when both its type and its token match, so these values are the
 * routing keys. Each field's value equals its own name. The fields are static but not readonly, so
 * both sides use whatever value the field holds when they register or send. The message type is
 * not fixed here; each Register and Send call picks it, and the two must agree.
 */
namespace IOTClient.ViewMessengers
{
    /// <summary>
    /// 视图消息
    /// </summary>
    public class ViewMessenger
    {
       
        /// <summary>
        /// 注册登陆成功
        /// </summary>
        public static string login_successful = "login_successful";
        /// <summary>
        /// 添加设备信息
        /// </summary>
        public static string add_dev_result = "add_dev_result";

        /// <summary>
        /// 请求用户设备信息
        /// </summary>
        public static string req_user_dev_list = "req_user_dev_list";


        /// <summary>
        /// MaterialDesignXaml富文本控件
        /// </summary>
        public static string userRichTextBox = "userRichTextBox";

        /// <summary>
        /// 设备删除返回
        /// </summary>
        public static string dev_openvpn_decete_result = "dev_openvpn_decete_result";
        /// <summary>
        /// 添加设备窗体触发
        /// </summary>
        public static string user_open_addwindow = "user_open_addwindow";

        /// <summary>
        /// 系统设置窗体触发
        /// </summary>
        public static string user_open_editwindow = "user_open_editwindow";
        /// <summary>
        /// 修改设备返回
        /// </summary>
        public static string user_edit_dev_result = "user_edit_dev_result";
        /// <summary>
        /// 删除设备
        /// </summary>
        public static string user_del_single_dev = "user_del_single_dev";
        /// <summary>
        /// 查看设备信息
        /// </summary>
        public static string user_check_single_dev = "user_check_single_dev";

        /// <summary>
        /// 跳转非首页
        /// </summary>
        public static string user_goto_index_list = "user_goto_index_list";
        /// <summary>
        /// 跳转至第一页
        /// </summary>
        public static string user_goto_first_list = "user_goto_first_list";
        /// <summary>
        /// 单设备VPN远程连接
        /// </summary>
        public static string user_remote_single_dev = "user_remote_single_dev";

        /// <summary>
        /// 单设备Web连接
        /// </summary>
        public static string user_web_single_dev = "user_web_single_dev";


        /// <summary>
        /// 单设备NodeRed连接
        /// </summary>
        public static string user_nodered_single_dev = "user_nodered_single_dev";

        /// <summary>
        /// 单设备组态连接
        /// </summary>
        public static string user_zutai_single_dev = "user_zutai_single_dev";
        /// <summary>
        /// 单设备VPN连接
        /// </summary>
        public static string user_vpn_single_dev = "user_vpn_single_dev";
        /// <summary>
        /// 关闭单设备VPN
        /// </summary>
        public static string user_close_vpn_single_dev = "user_close_vpn_single_dev";
        /// <summary>
        /// 单设备SSH连接
        /// </summary>
        public static string user_ssh_single_dev = "user_ssh_single_dev";

        /// <summary>
        /// 显示用户信息窗体
        /// </summary>
        public static string show_userinfo_View = "show_userinfo_View";
        /// <summary>
        /// 退出登陆
        /// </summary>
        public static string user_logout = "user_logout";

        /// <summary>
        /// MQTT接收的信息
        /// </summary>
        public static string mqtt_recv_result = "mqtt_recv_result";

        /// <summary>
        /// 切换语言
        /// </summary>
        public static string user_change_lang = "user_change_lang";

        /// <summary>
        /// SSH更新结束
        /// </summary>
        public static string user_ssh_update_over = "user_ssh_update_over";

        /// <summary>
        /// SSH更新开始
        /// </summary>
        public static string user_ssh_update_start = "user_ssh_update_start";

        /// <summary>
        /// SSH更新结束
        /// </summary>
        public static string user_ssh_update_end = "user_ssh_update_end";

        /// <summary>
        /// SSH更新确认
        /// </summary>
        public static string user_ssh_update_confirm = "user_ssh_update_confirm";


        /// <summary>
        /// 显示主窗体
        /// </summary>
        public static string showMainViw = "showMainViw";

        /// <summary>
        /// 发送主窗体至添加设备窗体
        /// </summary>
        public static string user_add_window_owner = "user_add_window_owner";

        /// <summary>
        /// 发送主窗体至修改设备窗体
        /// </summary>
        public static string user_edit_window_owner = "user_edit_window_owner";


        /// <summary>
        /// 发送主窗体至OPENVPN客户端
        /// </summary>
        public static string user_openvpn_window_owner = "user_openvpn_window_owner";

        /// <summary>
        /// 发送主窗体至主进程
        /// </summary>
        public static string user_main_window_owner = "user_main_window_owner";

        /// <summary>
        /// 登陆密码
        /// </summary>
        public static string user_login_password = "user_login_password";

        /// <summary>
        /// 登陆新密码
        /// </summary>
        public static string user_login_new_password = "user_login_new_password";

        /// <summary>
        /// 确认新密码
        /// </summary>
        public static string user_login_new_confirm_password = "user_login_new_confirm_password";

        /// <summary>
        /// 发送主窗体至SSH操作窗体
        /// </summary>
        public static string user_ssh_window_owner = "user_ssh_window_owner";

        /// <summary>
        /// 忙动作
        /// </summary>
        public static string user_main_busy_show = "user_main_busy_show";


        /// <summary>
        /// 通知
        /// </summary>
        public static string user_main_notify_show = "user_main_notify_show";


        #region 退出程序
        /// <summary>
        /// Its value is unique in this class, so handlers registered on it receive nothing sent
        /// with any other token.
        /// </summary>
        public static string program_exit = "program_exit";
        #endregion

        #region 标准DIALOG
        /// <summary>
        /// Only the token is defined here; the payload type is chosen by the code that sends and
        /// registers.
        /// </summary>
        public static string show_err_dialog = "show_err_dialog";
        #endregion

        #region 设备列表显示
        /// <summary>
        /// Start and end are two separate tokens, so a receiver must register for each one to get
        /// both messages.
        /// </summary>
        public static string dev_list_mask_start = "dev_list_mask_start";

        public static string dev_list_mask_end = "dev_list_mask_end";
        #endregion
        #region 验证码请求

        /// <summary>
        /// The request and its completion use different values, so a handler registered on one
        /// never sees messages sent on the other.
        /// </summary>
        public static string user_req_vertify_code = "user_req_vertify_code";
        public static string user_req_vertify_code_over = "user_req_vertify_code_over";

        #endregion

        #region 群组创建/重命名/删除

        /// <summary>
        /// Carries the new group's name as a string, sent by GroupAddView.confirm_Click; that view
        /// keeps its busy indicator on until a reply comes on user_add_group_ret.
        /// </summary>
        public static string user_add_group_req = "user_add_group_req";
        /// <summary>
        /// Carries an AddGroupRet; GroupAddView has texts for codes 0, 1, 2 and 255 and appends
        /// groupId only for other codes.
        /// </summary>
        public static string user_add_group_ret = "user_add_group_ret";

        /// <summary>
        /// Each request token has its own reply token, so a handler for the request does not also
        /// receive replies of the same type.
        /// </summary>
        public static string user_rename_group_req = "user_rename_group_req";
        public static string user_rename_group_ret = "user_rename_group_ret";

        public static string user_del_group_req = "user_del_group_req";
        public static string user_del_group_ret = "user_del_group_ret";

        /// <summary>
        /// Separate from req_user_dev_list, so messages on either token reach only handlers
        /// registered on that token.
        /// </summary>
        public static string user_req_dev_list_ret = "user_req_dev_list_ret";

        /// <summary>
        /// Carries a full List&lt;GroupItem&gt;; AddDevWindowModel replaces its group list and its
        /// bound name list on each message.
        /// </summary>
        public static string user_update_group_ret = "user_update_group_ret";
        #endregion
        #region 设备移到群组
        /// <summary>
        /// Registrations for this token receive nothing sent on user_update_group_ret, even with
        /// the same message type.
        /// </summary>
        public static string user_move_group_ret = "user_move_group_ret";
        #endregion

        #region 共享服务
        /// <summary>
        /// 共享用户的列表返回
        /// </summary>
        public static string user_share_user_ret = "user_share_user_ret";

        /// <summary>
        /// The list, single, show and un-share tokens are all distinct values, so each needs its
        /// own Register call.
        /// </summary>
        public static string user_share_user_show = "user_share_user_show";

        public static string user_share_user_single_ret = "user_share_user_single_ret";

        public static string user_share_user_single_show = "user_share_user_single_show";
        public static string user_un_share_user_single_req = "user_un_share_user_single_req";
        #endregion


        /// <summary>
        /// Request and reply are routed on separate values.
        /// </summary>
        public static string user_open_remote_req = "user_open_remote_req";
        public static string user_open_remote_ret = "user_open_remote_ret";

        /// <summary>
        /// Distinct from user_refresh_group below.
        /// </summary>
        public static string user_mqtt_dic = "user_mqtt_dic";
        public static string user_refresh_group = "user_refresh_group";


        /// <summary>
        /// Not the same value as user_main_busy_show, so messages on one never reach handlers
        /// registered on the other, even when the message type is the same.
        /// </summary>
        public static string user_main_busy_show2 = "user_main_busy_show2";
    }
}
