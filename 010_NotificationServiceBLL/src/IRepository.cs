using System.Collections.Generic;

namespace NotificationServiceBLL
{
    /// <summary>The list, read, add, edit and delete that the screen repositories share.</summary>
    public interface IRepository<TModel, TKey>
    {
        List<TModel> GetAll();
        TModel GetById(TKey id);
        /// <summary>Returns the new row's key.</summary>
        TKey Add(TModel model);
        void Edit(TModel model);
        void Delete(TKey id);
    }
}
