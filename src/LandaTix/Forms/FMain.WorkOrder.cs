namespace LandaTix.Forms
{
    public partial class FMain
    {
        /// <summary>
        /// 显示客户资料 (JSMain.WorkOrderNames.cs): the page opens the customer's details.
        /// </summary>
        internal void ShowCustForm(int accessway, int id, int tab)
        {
            ExecuteJavascript(string.Format("miconn.callfun('showCustForm',{0},{1},{2});", accessway, id, tab));
        }
    }
}
