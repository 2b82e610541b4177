/*
 * Lets outside code raise a PropertyChanged event on this object by name, through the protected
 * OnPropertyChanged.
 */
using BRARIMEX.Collections;

namespace BRARIMEX.Reactive
{
    public class ReactiveObjectExpose : ReactiveObject
    {
        public ReactiveObjectExpose()
        {
        }

        public void NotifyProperty(string propertyName)
        {
            this.OnPropertyChanged(propertyName);
        }
    }
}
