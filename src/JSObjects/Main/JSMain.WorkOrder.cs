using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using LandaTix.Code.Common;

namespace LandaTix.Code.JSObjects.Main
{
	public partial class JSMain
	{
		/// <summary>
		/// 后台执行: the work (a request and the page's answer) runs off the calling thread; what it
		/// throws is logged (JSMain.StatsWorkOrders.cs).
		/// </summary>
		private void BeginInvoke(Action action)
		{
			Task.Run(() => Invoker.Exec(action));
		}

		/// <summary>
		/// 界面线程执行: the work runs on the form's UI thread (it may open a dialog), as SafeAction.
		/// </summary>
		private void InvokeGo(Control form, Action action)
		{
			form.SafeAction(action);
		}

		/// <summary>
		/// The code's own numbered strings (JSMain.WorkOrderExport.cs): hidden, read through EncodedStrings (empty).
		/// </summary>
		private static string GetString(int id)
		{
			return EncodedStrings.Get(id);
		}
	}
}
