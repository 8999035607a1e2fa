namespace Common.Infrastructure.DataModels.Print.Enums
{
    /// <summary>
    /// The orientation a page is printed in.
    /// </summary>
    public enum PrintOrientations
    {
        Portrait,
        Landscape
    }
}
