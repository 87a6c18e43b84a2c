using System;
using System.Collections.Generic;

namespace ContentEngine.Core.Interfaces
{
    /// <summary>
    /// A question asked of a repo; Results holds the pocos that answer it.
    /// </summary>
    public interface IQuery
    {
        IList<IPoco> Results { get; }
        bool ShouldPocoBeInResults(IPoco candidate);
    }

    public interface ISingleQuery<T> : IQuery
    {
        T Get();
        T Get(IRepo<IPoco, Guid> repo);
    }

    public interface IListQuery<T> : IQuery
    {
        List<T> Get();
        List<T> Get(IRepo<IPoco, Guid> repo);
    }
}
