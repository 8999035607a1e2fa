namespace Luminar.DAM.Core.Operations
{
    /// <summary>
    /// One unit of work on the open catalogue: the DB manager runs it on its context and hands its
    /// result back.
    /// </summary>
    public abstract class DBOperation<T>
    {
        public abstract T Execute(DBContext context);
    }
}
