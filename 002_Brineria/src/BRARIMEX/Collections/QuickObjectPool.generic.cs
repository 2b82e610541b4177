#region namespace
using System;
using BRARIMEX.Collections;
using UnityEngine;
#endregion


namespace BRARIMEX.Collections
{
    /// <summary>
    /// Набор предназначен для хранения объектов, создание и удаление которых требует больших ресурсов.
    /// Все методы реализованны максимально простым и безопасным способом. Т.е отсутствуют сложные проверки и лишние действия.
    /// Подразрозумевается, что набор будет использован с корректными данными.
    /// Использование ошибочных данных - приводит к неопределенному результату.
    /// </summary>
    public class QuickObjectPool<T> : TinyDisposableObject, IObjectPool, IObjectPool<T> where T : class
    {
        #region variables
        /// <summary>
        /// Stays null until the first successful Deposit, so a new pool with no repository reports
        /// zero free objects and every Get creates a fresh instance.
        /// </summary>
        protected IPoolRepository repository;
        #endregion


        #region constructor
        public QuickObjectPool()
        {
        }


        public QuickObjectPool(IPoolRepository repository)
        {
            this.repository = repository;
        }
        #endregion


        public int FreeCount
        {
            get { return repository != null ? repository.Count : 0; }
        }


        #region methods
        /// <summary>
        /// Создает новый объект. Созданный объект НЕ будет возвращен в пул.
        /// </summary>
        public T Create()
        {
            // Objects made here are never registered with the repository; they enter the pool only
            // if the caller later passes them to Return.
            var value = DoCreate();
            OnCreate(value);
            return value;
        }


        /// <summary>
        /// Создает и возвращает экземпляр объекта определенного типа, если в репозитории отсутствуют объекты; в противном случае - возвращает объект из репозитория.
        /// </summary>
        public T Get()
        {
            // An empty or missing repository falls back to creation, so Get never returns null
            // merely because the pool is empty.
            if (repository == null || repository.Count < 1)
            {
                return Create();
            }


            // The "as" cast yields null when the repository holds an object of another type.
            var instance = repository.WithdrawObject() as T;
            OnAcquire(instance);
            return instance;
        }


        /// <summary>
        /// Создает и возвращает экземпляр объекта определенного типа при помощи делегата с сигнатурой Func; будет вызван - если в репозитории отсутствуют объекты.
        /// </summary>
        public T Get(Func<T> factory)
        {
            // A null factory is treated as "use the default construction path" rather than an
            // error.
            if (factory == null)
            {
                return Get();
            }


            T result;
            if (repository != null && repository.Count > 0)
            {
                result = repository.WithdrawObject() as T;
                OnAcquire(result);
            }
            else
            {
                result = factory();
                OnCreate(result);
            }


            return result;
        }


        /// <summary>
        /// Устанавливает ссылку на объект в репозиторий.
        /// </summary>
        public int Return(T value)
        {
            if (value == null)
            {
                return -1;
            }


            // Return codes are 0 on success, -1 for null, -2 for a wrong type (ReturnObject only)
            // and -3 when the repository refuses the object. OnReturn runs only on success.
            var result = Deposit(value);
            if (result < 0)
            {
                return result;
            }


            OnReturn(value);
            return result;
        }

        /// <summary>
        /// Получение объекта из пула
        /// </summary>
        public object GetObject()
        {
            return Get();
        }


        /// <summary>
        /// Устанавливает ссылку на объект в репозиторий.
        /// </summary>
        public int ReturnObject(object value)
        {
            if (value == null)
            {
                return -1;
            }


            var target = value as T;
            if (target == null)
            {
                return -2;
            }


            var result = Deposit(target);
            if (result < 0)
            {
                return result;
            }

            OnReturn(target);
            return result;
        }


        /// <summary>
        /// Очищает все элементы из коллекции.
        /// </summary>
        public int Clear()
        {
            if (repository == null)
            {
                return 0;
            }


            // The count is taken before clearing so the caller learns how many pooled objects were
            // dropped. Created-but-unreturned objects are not counted.
            var result = repository.Count;
            repository.Clear();


            return result;
        }
        #endregion


        #region protected
        protected virtual T DoCreate()
        {
            return ActivatorFactory();
        }


        protected virtual int Deposit(T value)
        {
            // The repository is created on first deposit, so a pool that is never returned to
            // never allocates one.
            return GetLazyRepository().DepositObject(value) ? 0 : -3;
        }


        protected T ActivatorFactory()
        {
            // Requires T to have a public parameterless constructor; otherwise this throws at run
            // time, because the class constraint does not enforce it.
            return Activator.CreateInstance<T>();
        }


        protected IPoolRepository GetLazyRepository()
        {
            if (repository != null)
            {
                return repository;
            }

            repository = new StackRepository();
            return repository;
        }


        /// <summary>
        /// Профиль обработчика, вызываемого после создания нового экземпляра объекта.
        /// </summary>
        protected virtual void OnCreate(T value)
        {
        }


        /// <summary>
        /// Профиль обработчика, вызываемого после запрашивания объекта из репозитория.
        /// </summary>
        protected virtual void OnAcquire(T value)
        {
        }


        /// <summary>
        /// Профиль обработчика, вызываемого после возвращения объекта в репозиторий.
        /// </summary>
        protected virtual void OnReturn(T value)
        {
        }


        protected override void Dispose(bool disposing)
        {
            // Pooled objects are only released on explicit disposal, not from a finalizer.
            base.Dispose(disposing);
            if (disposing)
                Clear();
        }
        #endregion
    }
}
