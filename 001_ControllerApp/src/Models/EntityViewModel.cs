using Prism.Mvvm;

namespace ControllerApp.Models
{
    /// <summary>
    /// Базовое представление необходимых полей для сущности
    /// </summary>
    /// <typeparam name="T">Тип сущности</typeparam>
    public class EntityViewModel<T> : BindableBase where T : new()
    {
        /// <summary>
        /// Ссылка на БД сущность
        /// </summary>
        public T DbEntity { get; private set; } = new T();


        /// <summary>
        /// Устанавливает сущность БД
        /// </summary>
        /// <param name="entity"></param>
        public void SetEntity(T entity) => DbEntity = entity;
    }
}
