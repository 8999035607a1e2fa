namespace Common.Core.Models.State
{
    /// <summary>
    /// A state of an object, kept to be set again (to undo or redo a step).
    /// </summary>
    public class Memento<T> : Interfaces.IMemento<T>
    {
        private T _data;

        public Memento(T data)
        {
            _data = data;
        }

        public T GetData()
        {
            return _data;
        }

        public void SetData(T data)
        {
            _data = data;
        }

        TData Interfaces.IMemento.GetData<TData>()
        {
            return (TData)(object)_data;
        }
    }
}
