namespace WelneLio
{
    /// <summary>
    /// Something stepped once per frame by its owner, which drops it once IsDisposed is true.
    /// </summary>
    public interface IUpdatable
    {
        bool IsDisposed { get; }

        void Update();
    }

    /// <summary>
    /// Variant stepped with data shared by every item of one frame, passed by reference.
    /// </summary>
    public interface IUpdatable<T>
    {
        bool IsDisposed { get; }

        void Update(ref T data);
    }
}
