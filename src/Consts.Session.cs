namespace LandaTix.Code
{
  public partial class Consts
  {
    /// <summary>
    /// Field names of the session requests' JSON (JSMain.SessionTransfer.cs: join, transfer, history).
    /// </summary>
    public const string CODE = "code";
    public const string DATA = "data";
    public const string HISTORY = "history";
    public const string TARGETID = "targetid";
    public const string TYPE = "type";
    /// <summary>Field names of the upload replies (JSMain.ChangePhoto.cs).</summary>
    public const string E_ret = "ret";
    public const string E_id = "id";
  }
}
