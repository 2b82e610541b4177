/*
 * Maps a normalized time to an eased value.
 */
namespace Brineria.Motion
{   
    public interface IEasing 
    {            
        float Ease(float normalizedTime);
    }
}
