using System;

namespace CityBuilder.Buildings.Data
{
    /// <summary>
    /// Represents unit of work that helps to revert changes that was made when ticket is opened
    /// </summary>
    public interface IUnitOfWork : IDisposable
    {
        /// <summary>
        /// Revert changes that was made during work
        /// </summary>
        void Revert();
    }
}
