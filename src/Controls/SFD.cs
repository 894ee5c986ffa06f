using System.Windows.Forms;
using LandaTix.Code.UIHelpers;

namespace LandaTix.Code.Controls
{
    /// <summary>
    /// 保存文件: asks where to save the Excel export (JSMain.WorkOrderExport.cs); Result is the Operation chosen
    /// and path the file named.
    /// </summary>
    public class SFD
    {
        public int Result = (int)Operation.Cancel;
        public string path = "";

        public void ShowDialog(IWin32Window owner)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "Excel 97-2003 (*.xls)|*.xls|Excel (*.xlsx)|*.xlsx";
                if (dialog.ShowDialog(owner) == DialogResult.OK)
                {
                    path = dialog.FileName;
                    Result = (int)Operation.OK;
                }
            }
        }
    }
}
