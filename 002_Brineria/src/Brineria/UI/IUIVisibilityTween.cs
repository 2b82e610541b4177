/*
 * Animates showing or hiding and exposes a promise for that animation.
 */
namespace Brineria.UI
{   
    public interface IUIVisibilityTween
    {
        Promises.IPromise AnimateVisibilityPromise {get;}        
        void AnimateVisibility(bool setVisible);
    }
}
