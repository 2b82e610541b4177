using BRARIMEX;

/// <summary>
/// Data source for reading and writing purposes
/// </summary>
/// <typeparam name="T">Data item reading/writng from/to source</typeparam>
public interface IDataSource<T>
{
    /// <summary>
    /// read T from data source
    /// </summary>
    /// <returns>data in T</returns>
    T Load();
    /// <summary>
    /// asynchronously read T from data source
    /// </summary>
    /// <returns>data in T future</returns>
    IFuture<T> LoadAsync();

    /// <summary>
    /// write T to data source
    /// </summary>
    /// <param name="data">T data</param>
    /// <returns>true if successfly, otherwise false</returns>
    bool Save(T data);
    /// <summary>
    /// asynchronously write T to data source
    /// </summary>
    /// <param name="data">T data</param>
    /// <returns>future</returns>
    IFuture SaveAsync(T data);
}
