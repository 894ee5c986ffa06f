namespace LandaTix.Code
{
  public partial class Consts
  {
    /// <summary>
    /// A text of the program's language resources by its name (face map, face patterns), or an
    /// empty string when there is none.
    /// </summary>
    public static string Lang(string name)
    {
      return Res.Main.ResourceManager.GetString(name) ?? string.Empty;
    }
  }
}
