using System;
using System.Collections.Generic;

namespace BLL.Base
{
    public interface IRepository<TModel, TKey> : IDisposable
    {
        List<TModel> GetAll();

        TModel GetById(TKey id);

        int Add(TModel model);

        void Edit(TModel model);

        void Delete(TKey id);
    }
}
