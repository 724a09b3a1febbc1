using System;

namespace WelneLio
{
    /// <summary>
    /// A view names the type of view model it binds.
    /// </summary>
    public interface IDataContextType
    {
        Type DataContextType { get; }
    }
}
