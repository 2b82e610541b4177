/*
 * A resource that exposes its parent resource handle.
 */
using Brineria.Motion;
using BRARIMEX;

namespace Brineria.ResourceSystem
{
    public interface INestedResource
    {
	    IResourceHandle Parent{get;}
    }
}
