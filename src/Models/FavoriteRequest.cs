namespace LandaTix.Code.Models
{
    /// <summary>
    /// 收藏请求体 {type, content}: the pair JSMain.ThemesStickers's Favorites posts (type 1 with the page's json),
    /// in the shape of the other favorite requests ({type:0, content:...}).
    /// </summary>
    public class FavoriteRequest<T1, T2>
    {
        public T1 type { get; set; }
        public T2 content { get; set; }

        public FavoriteRequest(T1 type, T2 content)
        {
            this.type = type;
            this.content = content;
        }
    }
}
