namespace Common.Infrastructure.Consts
{
    /// <summary>
    /// The editor's URL set, which its injection models register: no file gives it links of its
    /// own, so it keeps the Luminar 3 set's, but for the update server, which is not here: its
    /// version document is looked for on this machine.
    /// </summary>
    public class LuminarOnlineUrls : Luminar3OnlineUrls
    {
        public override string UpdateServer => "http://localhost:8080/updates/version.xml";
    }
}
