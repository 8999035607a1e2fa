namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// Who distributes the build: the maker itself, or the CN distributor (whose build offers the
    /// distributor's free trial on the sign-in form).
    /// </summary>
    public enum DistributorType
    {
        None,
        CN,
    }
}
