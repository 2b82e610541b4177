/*
 * Turns a progress count into one bool per mark, for a constant or a dynamic data group, using a
 * pooled array that is returned after SetData. Marks at indices up to and including current are
 * true, so current 2 with max 5 gives true, true, true, false, false.
 */
using Brineria.Game.UI.uGUI.UIComponents;
using BRARIMEX.Collections;

namespace Project.Game.UI.uGUI.Elements
{
    public class MarksProgressConstDataGroup : ConstDataGroup<MarksView, bool>
    {
        public void SetData(int current, int max)
        {
            var array = DynamicArray<bool>.Lazy.Get();
            for (int i = 0; i < max; ++i)
            {
                array.Add(i <= current);
            }
            SetData(array);
            DynamicArray<bool>.Lazy.Return(ref array);
        }
    }

    public class MarksProgressDataGroup : DataGroup<MarksView, bool>
    {
        public void SetData(int current, int max)
        {
            var array = DynamicArray<bool>.Lazy.Get();
            for (int i = 0; i < max; ++i)
            {
                array.Add(i <= current);
            }
            SetData(array);
            DynamicArray<bool>.Lazy.Return(ref array);
        }
    }
}
