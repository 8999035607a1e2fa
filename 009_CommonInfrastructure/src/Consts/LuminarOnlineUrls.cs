namespace Common.Infrastructure.Consts
{
    /// <summary>
    /// The editor's URL set, which its injection models register: no file gives it links of its
    /// own, so it keeps the Luminar 3 set's.
    /// </summary>
    public class LuminarOnlineUrls : Luminar3OnlineUrls
    {
    }
}
