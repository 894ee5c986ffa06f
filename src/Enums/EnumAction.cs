namespace LandaTix.Code.Enums
{
    /// <summary>
    /// Operation log: module, kind and item of an action, sent by RequestCommon.AddLog as integers.
    /// </summary>
    public enum EnumActionModule
    {
    }

    public enum EnumActionKind
    {
    }

    public enum EnumActionSub
    {
    }
}
