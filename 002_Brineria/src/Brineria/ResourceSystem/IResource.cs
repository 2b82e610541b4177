/*
 * A disposable resource that can be read as a plain object.
 */
using System;

namespace Brineria.ResourceSystem
{
    public interface IResource : IDisposable
    {
        object AsObject();
    }
}
