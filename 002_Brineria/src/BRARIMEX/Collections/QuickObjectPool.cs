/*
 * Abstract pool of untyped objects. Get withdraws a stored object and calls OnAcquire on it, or,
 * when nothing is stored, makes one through DoCreate and OnCreate. Return deposits the object into
 * a StackRepository made on the first deposit, then calls OnReturn. Subclasses supply DoCreate and
 * may override the hooks or Deposit.
 */
using System;

namespace BRARIMEX.Collections
{
  public abstract class QuickObjectPool : TinyDisposableObject, IObjectPool
  {
    protected IPoolRepository repository;

    object IObjectPool.GetObject()
    {
      return Get();
    }

    int IObjectPool.ReturnObject(object value)
    {
      return Return(value);
    }

    protected abstract object DoCreate();

    #region Properties

    public int FreeCount { get { return repository != null ? repository.Count : 0; } }

    #endregion

    #region API

    public object Create()
    {
      var result = DoCreate();
      OnCreate(result);
      return result;
    }

    /// <summary>
    /// A new object goes through OnCreate but not OnAcquire, so setup placed only in OnAcquire is
    /// skipped for it.
    /// </summary>
    public object Get()
    {
      if (repository == null || repository.Count < 1)
        return Create();

      object result = repository.WithdrawObject();
      OnAcquire(result);
      return result;
    }

    /// <summary>
    /// Returns -1 for null and a negative Deposit result on failure (-3 by default); otherwise it
    /// returns the Deposit index (0 by default). OnReturn runs only after a successful deposit.
    /// </summary>
    public int Return(object value)
    {
      if (value == null)
        return -1;

      int index = Deposit(value);
      if (index < 0)
      {
        return index;
      }

      OnReturn(value);
      return index;
    }

    /// <summary>
    /// Returns how many stored objects were dropped; OnReturn is not called for them.
    /// </summary>
    public int Clear()
    {
      if (repository == null)
        return 0;

      var result = repository.Count;
      repository.Clear();
      return result;
    }

    #endregion

    #region Core

    protected IPoolRepository GetLazyRepository()
    {
      if (repository != null)
        return repository;

      repository = new StackRepository();
      return repository;
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      if (disposing)
      {
        Clear();
      }
    }

    protected virtual void OnCreate(object value)
    {
    }

    protected virtual void OnAcquire(object value)
    {
    }

    protected virtual void OnReturn(object value)
    {
    }

    protected virtual int Deposit(object value)
    {
      return GetLazyRepository().DepositObject(value) ? 0 : -3;
    }

    #endregion
  }
}
