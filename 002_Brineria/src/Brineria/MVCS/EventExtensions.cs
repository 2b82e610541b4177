/*
 * Reads an IEvent's Data back as T, accepting the value itself, a Box<T> wrapper or an IValue<T>.
 */
using BRARIMEX;

namespace Brineria.MVCS
{
    public static class EventExtensions
    {
        public static T Unbox<T>(this IEvent instance)
        {
            Unbox<T>(instance, out T result);
            return result;
        }

        public static bool Unbox<T>(this IEvent instance, out T value)
        {
            value = default;
            return instance != null && Unbox(instance.Data, out value);
        }

        public static bool Unbox<T>(object data, out T value)
        {
            value = default;

            if (data == null) return false;

            // The checks run in order, so a plain T wins over Box<T> and IValue<T>. Any other data
            // returns false and leaves value at its default.
            if (data is T t) value = t;
            else if (data is Box<T> box) value = box.value;
            else if (data is IValue<T> val) value = val.Value;
            else return false;

            return true;
        }
    }
}
